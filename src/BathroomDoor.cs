/*
 * Lets the player jiggle this door's handle with a left click. Each frame it reads the animator's
 * base layer, then casts a ray from the mouse up to 4.8 units. If the ray hits this door's own
 * collider, it calls Interact and either starts the jiggle with its sound or cancels a pending
 * one.
 */
using UnityEngine;
using FMODUnity;

public class BathroomDoor : LibraryProp {
    [SerializeField]
    private bool canTrigger01;

    Animator ac_door;
    Collider doorCollider;
    float InteractRange;

    public EventReference jiggle;

    // Use this for initialization
    void Start() {
        ac_door = GetComponent<Animator>();
        doorCollider = GetComponent<Collider>();
        canTrigger01 = true;
        InteractRange = 4.8f;


    }

    // Update is called once per frame
    void Update() {
        AnimatorStateInfo info = ac_door.GetCurrentAnimatorStateInfo(0);

        // A new jiggle is allowed only while the handle animation isn't playing. A click during
        // the animation clears the trigger instead, so no second jiggle queues up.
        if (info.IsName("BathroomHandle")) {
            canTrigger01 = false;
        }
        else {
            canTrigger01 = true;
        }

        RaycastHit hit;

        if (Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, InteractRange)) {
            if (hit.collider == doorCollider) {
                Interact();
                if (canTrigger01) {
                    ac_door.SetTrigger("JiggleHandle");
                    AudioManager.PlaySFX(jiggle, null, transform);
                }
                if (!canTrigger01) {
                    ac_door.ResetTrigger("JiggleHandle");
                }
            }
        }
    }
}
