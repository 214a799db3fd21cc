/*
 * Lets the player set off the extinguisher with a left click within 4.6 units. The Extinguish
 * trigger and its sound fire only when the mouse ray hits this collider and the flag allows it.
 */
using UnityEngine;
using FMODUnity;

public class Extinguisher : LibraryProp {

    [SerializeField]
    private bool canTrigger01 = true;

    Animator ac_extinguisher;
    Collider extinguisherCollider;
    float InteractRange;

    public EventReference fire;

    // Use this for initialization
    void Start() {
        ac_extinguisher = gameObject.GetComponent<Animator>();
        extinguisherCollider = GetComponent<Collider>();
        InteractRange = 4.6f;


    }

    // Update is called once per frame
    void Update() {
        AnimatorStateInfo info = ac_extinguisher.GetCurrentAnimatorStateInfo(0);

        // The flag turns off in the Extinguisher state and turns back on only in New State. In any
        // other state it keeps its last value.
        if (info.IsName("Extinguisher")) {
            canTrigger01 = false;
        }
        info = ac_extinguisher.GetCurrentAnimatorStateInfo(0);
        if (info.IsName("New State")) {
            canTrigger01 = true;
        }


        RaycastHit hit;

        if (Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, InteractRange)) {
            if (hit.collider == extinguisherCollider && canTrigger01) {
                Interact();
                ac_extinguisher.SetTrigger("Extinguish");
                AudioManager.PlaySFX(fire, null, transform);
            }
            // A blocked click still counts as an interaction, but it clears the trigger so nothing
            // queues up.
            if (hit.collider == extinguisherCollider && !canTrigger01) {
                Interact();
                ac_extinguisher.ResetTrigger("Extinguish");
            }
        }
    }
}
