/*
 * Lets the player spin the clock with a left click within 4.6 units. The spin trigger and its
 * sound fire only when the mouse ray hits this clock's collider and the Clock animation state
 * isn't playing.
 */
using UnityEngine;
using FMODUnity;

public class ClockSpin : LibraryProp {

    [SerializeField]
    private bool canTrigger01 = true;

    Animator ac_clock;
    Collider clockCollider;
    float InteractRange;

    public EventReference clockSpin;

    // Use this for initialization
    void Start() {
        ac_clock = gameObject.GetComponent<Animator>();
        clockCollider = GetComponent<Collider>();
        InteractRange = 4.6f;
    }

    // Update is called once per frame
    void Update() {

        AnimatorStateInfo info = ac_clock.GetCurrentAnimatorStateInfo(0);

        if (info.IsName("Clock")) {
            canTrigger01 = false;
        }
        else {
            canTrigger01 = true;
        }

        RaycastHit hit;

        if (Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, InteractRange)) {
            if (hit.collider == clockCollider && canTrigger01) {
                Interact();
                ac_clock.SetTrigger("SpinClock");
                AudioManager.PlaySFX(clockSpin, null, transform);
            }
            // A click while the Clock state plays still counts as an interaction, but it clears
            // the trigger so no second spin queues behind the current one.
            if (hit.collider == clockCollider && !canTrigger01) {
                Interact();
                ac_clock.ResetTrigger("SpinClock");
            }
        }
    }
}
