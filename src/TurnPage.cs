using UnityEngine;

/// <summary>
/// Book whose page turns forward on one click and back on the next, each only after the previous
/// clip has finished.
/// </summary>
public class TurnPage : LibraryProp
{
	[SerializeField] bool canTrigger01;
	Animator ac_book;

	float InteractRange; //if the player is too far away, can't click on book

	Collider bookCollider;
	public FMODUnity.EventReference turnPage;

	void Start()
    {
		this.ac_book = this.gameObject.GetComponent<Animator>();
		this.bookCollider = GetComponent<Collider>();
		this.canTrigger01 = true;
		this.InteractRange = 4.8f;
	}
   
    void Update()
    {
		AnimatorStateInfo stateInfo = this.ac_book.GetCurrentAnimatorStateInfo(0);
		// Busy only while the "Open Book" state plays; the page-turned state itself counts as
		// free.
		if (stateInfo.IsName("Open Book"))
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
                if (hit.collider == this.bookCollider && this.canTrigger01)
                {
                    Interact();
                    stateInfo = this.ac_book.GetCurrentAnimatorStateInfo(0);
                    // normalizedTime above 1 with no transition means the current clip has played
                    // through, so a click mid-animation does nothing.
                    if (stateInfo.normalizedTime > 1f && this.ac_book.IsInTransition(0) == false)
                    {
                        this.ac_book.SetBool("PageTurned", true);
                        AudioManager.PlaySFX(this.turnPage, null, this.transform);
                    }
                }
				//if the collider being hit is this specific object, then check down below otherwise don't even bother
				if (hit.collider == this.bookCollider && this.canTrigger01 == false)
				{
					Interact();
					//if animation is finished, turn the page back, it is now ready for reactivation
                    stateInfo = this.ac_book.GetCurrentAnimatorStateInfo(0);
                    // Same completion check before turning back, so the bool only flips once per
                    // finished clip.
                    if (stateInfo.normalizedTime > 1f && this.ac_book.IsInTransition(0) == false)
                    {
                        this.ac_book.SetBool("PageTurned", false);
                        AudioManager.PlaySFX(this.turnPage, null, this.transform);
                    }
				}
            }
		}
	}
}
