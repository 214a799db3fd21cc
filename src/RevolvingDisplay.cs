using UnityEngine;

/// <summary>
/// Display with two independently clickable sides; the left animates on layer 0, the right on layer
/// 1.
/// </summary>
public class RevolvingDisplay : LibraryProp
{
	public bool canTrigger01 = true;
    public bool canTrigger02 = true;

    Animator ac_display;
    public Collider leftCollider;
    public Collider rightCollider;
    float InteractRange; //if the player is too far away, can't click on display

    public FMODUnity.EventReference spinDisplay;

    void Start()
    {
		this.ac_display = this.gameObject.GetComponent<Animator>();
		this.InteractRange = 4.6f;
	}

    void Update()
    {
		AnimatorStateInfo stateInfo = this.ac_display.GetCurrentAnimatorStateInfo(0);
		// Each side is blocked only while its own layer plays its spin state, so both sides can
		// spin at once.
		if (stateInfo.IsName("LeftBooks"))
		{
			this.canTrigger01 = false;
		}
		else
		{
			this.canTrigger01 = true;
		}

		stateInfo = this.ac_display.GetCurrentAnimatorStateInfo(1);
		if (stateInfo.IsName("RightBooks"))
		{
			this.canTrigger02 = false;
		}
		else
		{
			this.canTrigger02 = true;
		}

		//GetMouseButtonDown is true only for the first frame upon key-press
	    //so this if statement will only be true when pressing said mouse key
		if (Input.GetMouseButtonDown(0))
		{
			RaycastHit hit;
			//Everything below is done only if the Raycast successfully hits an object
			if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, this.InteractRange))
			{
                //checks for collider hit by raycast, ^whichever one is hit by the cursor mouse-click actually
                if (hit.collider == this.leftCollider && this.canTrigger01)
                {
                    Interact();
                    this.ac_display.SetTrigger("SpinLeft");
                    AudioManager.PlaySFX(this.spinDisplay, null, this.transform);
                }
                if (hit.collider == this.rightCollider && this.canTrigger02)
                {
					Interact();
					this.ac_display.SetTrigger("SpinRight");
					AudioManager.PlaySFX(this.spinDisplay, null, this.transform);
				}
                //if the collider being hit is this specific object, then check down below otherwise don't even bother
                if (hit.collider == this.leftCollider && this.canTrigger01 == false)
                {
                    Interact();
                    //reset the trigger while the animation is playing, it is then ready for reactivation
                    this.ac_display.ResetTrigger("SpinLeft");
                }

                if (hit.collider == this.rightCollider && this.canTrigger02 == false)
                {
					Interact();
					this.ac_display.ResetTrigger("SpinRight");
				}
            }
		}
	}
}
