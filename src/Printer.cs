using System;
using System.Collections.Generic;
using UnityEngine;
using TalmeRa.Dorvodor;

/// <summary>
/// Clickable printer that prints the most recently queued puzzle clue onto its paper mesh.
/// </summary>
public class Printer : LibraryProp
{
	[Serializable]
	public class PrinterClue
	{
		public PuzzleId puzzle;
		public TapeEvent tapeEvent;
		public Texture texture;
	}

	/// <summary>
	/// Set every frame from the animator state; false while the "Print Paper" state plays.
	/// </summary>
	[SerializeField] bool canTrigger01;

	public List<PrinterClue> clues = new List<PrinterClue>();

	Animator ac_printer;
	/// <summary>
	/// Clicks farther than 4.6 units from the camera never reach the printer.
	/// </summary>
	float InteractRange; //if the player is too far away, can't click on printer
	Collider printerCollider;

	public FMODUnity.EventReference printerPrint;
	public FMODUnity.EventReference printerPaper;

	public SkinnedMeshRenderer paperMeshRenderer;

	PrinterClue queuedClue = null;

	void Start()
    {
		this.ac_printer = this.gameObject.GetComponent<Animator>();
		this.printerCollider = this.gameObject.GetComponent<Collider>();
		this.canTrigger01 = true;
		this.InteractRange = 4.6f;
	}

    void Update()
    {
		AnimatorStateInfo stateInfo = this.ac_printer.GetCurrentAnimatorStateInfo(0);
		if (stateInfo.IsName("Print Paper"))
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
				if (hit.collider == this.printerCollider)
                {
					// Interact runs on every click on the printer, whether or not it prints.
					Interact();
				}
                    //checks for collider hit by raycast, ^whichever one is hit by the cursor mouse-click actually
                    if (hit.collider == this.printerCollider && this.canTrigger01)
				{
					this.ac_printer.SetInteger("PrintInt", 1);
					AudioManager.PlaySFX(this.printerPrint, null, this.transform);
					// The texture is swapped when the print starts, so printing again shows the
					// same clue until another one is queued.
					this.DisplayQueuedClue();
				}
				//if the collider being hit is this specific object, then check down below otherwise don't even bother
				if (hit.collider == this.printerCollider && this.canTrigger01 == false)
				{
                    //if animation is finished, set the print state back, it is now ready for reactivation
                    stateInfo = this.ac_printer.GetCurrentAnimatorStateInfo(0);
                    // normalizedTime above 1 means the print clip has played through once;
                    // resetting PrintInt before that would cut it off.
                    if (stateInfo.normalizedTime > 1f && this.ac_printer.IsInTransition(0) == false)
                    {
                        this.ac_printer.SetInteger("PrintInt", 0);
                        AudioManager.PlaySFX(this.printerPaper, null, this.transform);
                    }
				}
            }
		}
	}
    /// <summary>
    /// On a save with no current puzzle the Database clue is queued, so the first print has a clue
    /// without a tape event firing.
    /// </summary>
    public void Initialize()
    {
        if(Singleton<SaveManager>.Instance.Data.CurrentPuzzle == "")
        {
            this.QueueNextClue(this.GetClue(PuzzleId.Database));
        }

        for ( int i = 0; i < this.clues.Count; i++ )
        {
            PrinterClue clue = this.clues[i];
            if(clue.tapeEvent != null)
            {
                // Each listener captures its own clue from the loop body; a clue without a tape
                // event can only be queued through GetClue.
                clue.tapeEvent.AddListener(() =>
                {
                    this.QueueNextClue(clue);
                });
            }
        }
		
    }

    void QueueNextClue( PrinterClue clue )
    {
        // Only the latest clue is kept; queuing another replaces it before it is printed.
        queuedClue = clue;        
	}

	public void DisplayQueuedClue()
	{
		if(queuedClue != null)
		{
			Debug.Log("Set printer clue: " + queuedClue.puzzle);
			paperMeshRenderer.material.SetTexture("_MainTex", queuedClue.texture);
			
		}
		else
		{
			// With nothing queued the paper shows no texture.
			paperMeshRenderer.material.SetTexture("_MainTex", null);
		}
	}


	/// <summary>
	/// Returns the first clue for the puzzle in list order, or null when none matches.
	/// </summary>
	PrinterClue GetClue( PuzzleId puzzle )
    {
        for ( int  i = 0; i < this.clues.Count; i++ )
        {
            if(puzzle == this.clues[i].puzzle)
            {
                return this.clues[i];
            }
        }

        return null;
    }
}
