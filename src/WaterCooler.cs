using UnityEngine;

/// <summary>
/// Cooler that plays its animation when the collider named "WCCollider" is clicked within 4.7
/// units.
/// </summary>
public class WaterCooler : LibraryProp
{
	[SerializeField] bool canTrigger01;

	Animator ac_cooler;
	float InteractRange; //if the player is too far away, can't click on cooler

	public FMODUnity.EventReference glugGlug;

	void Start()
    {
		this.ac_cooler = this.gameObject.GetComponent<Animator>();
		this.canTrigger01 = true;
		this.InteractRange = 4.7f;
	}

    void Update()
    {
		AnimatorStateInfo info = this.ac_cooler.GetCurrentAnimatorStateInfo(0);
		// Busy only while the "WaterCooler" state plays; the trigger uses the same name.
		if (info.IsName("WaterCooler"))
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
				//checks for collider hit by raycast, ^whichever one is hit by the cursor mouse-click actually
                if (hit.collider.name == "WCCollider" && this.canTrigger01)
                {
                    Interact();
                    this.ac_cooler.SetTrigger("WaterCooler");
                    AudioManager.PlaySFX(this.glugGlug, null, this.transform);
                }
				//if the collider being hit is this specific object, then check down below otherwise don't even bother
				if (hit.collider.name == "WCCollider" && this.canTrigger01 == false)
				{
					Interact();
					//reset the trigger while the animation is playing, it is then ready for reactivation
					this.ac_cooler.ResetTrigger("WaterCooler");
				}
            }
		}
	}
}
