/*
 * Plays a random key-press animation and the keyboard sound when this object's own collider is
 * clicked within 4.7 units. A click is accepted only while the animator is in its idle "New
 * State"; Interact runs on every hit either way.
 */
using UnityEngine;
using FMODUnity;

public class Keyboard : LibraryProp
{
    Animator ac_keyboard;
    Collider keyboardCollider;
    [SerializeField]
    private bool canClick;
    private float InteractRange;
    public EventReference keyboard;

    // Use this for initialization
    void Start()
    {
        ac_keyboard = GetComponent<Animator>();
        keyboardCollider = GetComponent<Collider>();

        canClick = true;
        InteractRange = 4.7f;
    }

    // Update is called once per frame
    void Update()
    {
        AnimatorStateInfo stateInfo = ac_keyboard.GetCurrentAnimatorStateInfo(0); //Clicking
        // Back in idle, the trigger and ClickIndex are cleared (ClickIndex to -1), so the next
        // click starts from a clean state.
        if (stateInfo.IsName("New State"))
        {
            ac_keyboard.ResetTrigger("Click");
            ac_keyboard.SetInteger("ClickIndex", -1);
            canClick = true;
        }
        else
        {
            canClick = false;
        }


        RaycastHit hit;

        if (Input.GetMouseButtonDown(0))
        {
            // Matches the hit against this object's own collider rather than a name.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, InteractRange) && hit.collider == keyboardCollider)
            {

                Interact();

                if (canClick)
                {
                    // The integer overload of Random.Range excludes the upper bound, so ClickIndex
                    // is 0, 1 or 2.
                    ac_keyboard.SetInteger("ClickIndex", Random.Range(0, 3));
                    ac_keyboard.SetTrigger("Click");
                    AudioManager.PlaySFX(keyboard, null, transform);
                }


                if (!canClick)
                {
                    // A click during an animation clears the trigger so it does not play
                    // afterwards.
                    ac_keyboard.ResetTrigger("Click");
                }
            }
        }
    }
}
