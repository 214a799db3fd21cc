/*
 * Spins the globe when the player clicks, within 4.7 units, the collider named S_Globe_Sphere_01.
 * Interact runs on every such click. The spin trigger and sound fire only while the animator is
 * outside the SpinGlobe state; otherwise a pending trigger is cleared so it does not queue.
 */
using UnityEngine;
using FMODUnity;

public class Globe : LibraryProp
{
    [SerializeField]
    private bool canTrigger01;
    Animator ac_globe;
    public EventReference spinGlobe;
    private float InteractRange;

    // Use this for initialization
    void Start()
    {
        ac_globe = gameObject.GetComponent<Animator>();
        canTrigger01 = true;
        InteractRange = 4.7f;
    }

    // Update is called once per frame
    void Update()
    {
        // Reads layer 0 each frame to know whether a spin is still playing.
        AnimatorStateInfo stateInfo = ac_globe.GetCurrentAnimatorStateInfo(0);
        if (stateInfo.IsName("SpinGlobe"))
        {
            canTrigger01 = false;
        }
        else
        {
            canTrigger01 = true;
        }


        RaycastHit hit;

        if (Input.GetMouseButtonDown(0))
        {
            // The hit is matched by collider name, so any collider with that name inside the range
            // counts.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, InteractRange) && hit.collider.name == "S_Globe_Sphere_01" )
            {
                Interact();
                if (canTrigger01)
                {
                    ac_globe.SetTrigger("Spin Globe");
                    AudioManager.PlaySFX(spinGlobe, null, transform);
                }
                if (!canTrigger01)
                {
                    // Clearing the trigger mid-spin stops a click during the animation from
                    // starting a second spin afterwards.
                    ac_globe.ResetTrigger("Spin Globe");
                }
                
            }
        }
    }
}
