using UnityEngine;

/// <summary>
/// Screen that plays its turn-on animation when clicked from within 4.5 units.
/// </summary>
public class StartUpScreen : LibraryProp
{
    [SerializeField] bool canTrigger01;
    Animator ac_screen;
    Collider screenCollider;
    float InteractRange; //if the player is too far away, can't click on display

    public FMODUnity.EventReference screenSFX;

    void Start()
    {
		this.ac_screen = this.gameObject.GetComponent<Animator>();
        this.screenCollider = GetComponent<Collider>();
        this.canTrigger01 = true;
		this.InteractRange = 4.5f;
	}

    void Update()
    {
		// Clicks are treated as busy only while the "Turn On" state itself is playing.
		AnimatorStateInfo stateInfo = this.ac_screen.GetCurrentAnimatorStateInfo(0);
		if (stateInfo.IsName("Turn On"))
		{
			this.canTrigger01 = false;
		}
		else
		{
			this.canTrigger01 = true;
		}

        //GetMouseButtonDown is true only for the first frame upon key-press
        //so this if statement will only be true when pressing said mouse key
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            //Everything below is done only if the Raycast successfully hits an object
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, this.InteractRange))
            {
                if (hit.collider == this.screenCollider)
                {
                    // Counts as an interaction even when the animation is already running.
                    Interact();
                }
                //checks for collider hit by raycast, ^whichever one is hit by the cursor mouse-click actually
                if (hit.collider == this.screenCollider && this.canTrigger01)
				{
					this.ac_screen.SetTrigger("TurnOn");
					AudioManager.PlaySFX(this.screenSFX, null, this.transform);
				}
				//if the collider being hit is this specific object, then check down below otherwise don't even bother
				if (hit.collider == this.screenCollider && this.canTrigger01 == false)
				{
					this.ac_screen.ResetTrigger("TurnOn");
				}
            }
		}
	}
}
