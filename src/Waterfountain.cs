using UnityEngine;

/// <summary>
/// Fountain with two spouts matched by collider name: the right spout runs the short animation on
/// layer 0, the left the tall one on layer 1.
/// </summary>
public class Waterfountain : LibraryProp
{
	public bool canTrigger01;
	public bool canTrigger02;
    Animator ac_waterfountain;
    float InteractRange; //if the player is too far away, can't click on fountain
    public FMODUnity.EventReference drinkypoo;

	void Start()
	{
		this.ac_waterfountain = this.gameObject.GetComponent<Animator>();
		this.canTrigger01 = true;
		this.canTrigger02 = true;
		this.InteractRange = 4.7f;
	}

	/// <summary>
	/// Unlike the other props, the busy flags here are updated after the click is handled, so a
	/// click uses the state from the previous frame.
	/// </summary>
	void Update()
	{
		//GetMouseButtonDown is true only for the first frame upon key-press
		//so this if statement will only be true when pressing said mouse key
		if (Input.GetMouseButtonDown(0))
		{
			RaycastHit hit;
			//Everything below is done only if the Raycast successfully hits an object
			if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, this.InteractRange))
			{
				//checks for collider hit by raycast, ^whichever one is hit by the cursor mouse-click actually
				if ((hit.collider.name == "FountainR_MC" || hit.collider.name == "WaterFountainBR") && this.canTrigger01)
				{
					Interact();
					this.ac_waterfountain.SetTrigger("ShortFountain");
					AudioManager.PlaySFX(this.drinkypoo, null, this.transform);
				}
				//if the collider being hit is this specific object, then check down below otherwise don't even bother
				if ((hit.collider.name == "FountainR_MC" || hit.collider.name == "WaterFountainBR") && this.canTrigger01 == false)
				{
					Interact();
					//reset the trigger while the animation is playing, it is then ready for reactivation
					this.ac_waterfountain.ResetTrigger("ShortFountain");
				}

				// Same pattern for the left side, independent of the right, so both can run
				// together.
				if ((hit.collider.name == "FountainL_MC" || hit.collider.name == "WaterFountainBL") && this.canTrigger02)
				{
					Interact();
					this.ac_waterfountain.SetTrigger("TallFountain");
					AudioManager.PlaySFX(this.drinkypoo, null, this.transform);
				}
				//if the collider being hit is this specific object, then check down below otherwise don't even bother
				if ((hit.collider.name == "FountainL_MC" || hit.collider.name == "WaterFountainBL") && this.canTrigger02 == false)
				{
					Interact();
					//reset the trigger while the animation is playing, it is then ready for reactivation
					this.ac_waterfountain.ResetTrigger("TallFountain");
				}
			}
		}

		AnimatorStateInfo info = this.ac_waterfountain.GetCurrentAnimatorStateInfo(0);
		if (info.IsName("Short Fountain"))
		{
			this.canTrigger01 = false;
		}
		else
		{
			this.canTrigger01 = true;
		}

		info = this.ac_waterfountain.GetCurrentAnimatorStateInfo(1);
		if (info.IsName("Tall Fountain"))
		{
			this.canTrigger02 = false;
		}
		else
		{
			this.canTrigger02 = true;
		}
	}
}
