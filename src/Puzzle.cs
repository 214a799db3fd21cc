/*
 * Defines puzzle data: PuzzleItem places one resettable object for a puzzle, and Puzzle lists a
 * puzzle's items, tapes and trigger events. Puzzle.Initalize validates the items, then attaches
 * listeners to the enable and disable TapeEvents that call into PuzzleManager. An enable event is
 * ignored if save data marks the puzzle solved or sets any lock variable. Otherwise it sets the
 * listed save variables to true before enabling. PuzzleManager calls PuzzleItem.Initialize when a
 * puzzle is enabled and Reset when it is disabled.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

[Serializable]
public class PuzzleItem
{
	public string Name;

	public Resettable Item;

	public Transform ActiveTransform;

    public HoldableObject Holdable { get; private set; }
    public Transform DefaultRespawnTransform { get; private set; }

    public bool KeepPosition;
    public bool Disable;
    public bool HideOnDisable;

	/// <summary>
	/// A missing Item is logged and skipped. With ActiveTransform set, the item's respawn point is
	/// overridden before Respawn, and KeepPosition skips Respawn. Disable leaves the object
	/// inactive.
	/// </summary>
	public void Initialize()
	{
		if (Item == null)
		{
			Debug.LogError("Null puzzle item on puzzle " + Name);
			return;
		}

		if (ActiveTransform != null)
			Item.SetOverrideRespawnPosition(ActiveTransform, ActiveTransform.position, ActiveTransform.rotation);

        // Clear out the position just incase
        if (!KeepPosition) Item.Respawn();

		Item.gameObject.SetActive(!Disable);
    }
	
	public void Reset()
	{
        // The override is removed before Respawn, so this respawn no longer uses the puzzle's
        // ActiveTransform.
        Item.RemoveOverrideRespawnPosition();

        if(!KeepPosition) Item.Respawn();

        Item.Reset();
        Item.SetActiveToDefault();
	}
}

[Serializable]
public class Puzzle
{
    [HideInInspector]
    public bool isActive;

    [HideInInspector]
    public bool PuzzleIsComplete;

	public string Name;
    public PuzzleId Id;

	public 	EventReference startSfx;
    
    public List<string> lockPuzzleVariables;
    public List<string> onEnableVariables;
    
    public List<HoldableObject> PreviousPuzzleTapes;

	public List<HoldableObject> OtherTapesToDisable;
	
	public List<HoldableObject> SolvedPuzzleTapes;
	
	public List<TapeEvent> PuzzleEnabledEvents;
	public TapeEvent[] PuzzleDisabledEvents;
	
	public PuzzleItem[] PuzzleItems;

	/// <summary>
	/// The first invalid item stops the whole method, so no event listeners are added for that
	/// puzzle. A missing enable list is only logged, and null events are skipped.
	/// </summary>
	public void Initalize()
	{
		for (var x = 0; x < PuzzleItems.Length; x++)
		{
			if (PuzzleItems[x].Item == null)
			{
				Debug.LogError("Puzzle Item on puzzle '" + Name + "' dosen't have a gameobject set!");
				return;
			}

			// An item must either have an ActiveTransform or keep its position.
			if (PuzzleItems[x].ActiveTransform == null && !PuzzleItems[x].KeepPosition)
			{
				Debug.LogError("Puzzle Item on puzzle '" + Name + "' dosen't have an Active Transform and isn't keeping their position! This can't happen!");
				return;
			}
		}

        if(PuzzleEnabledEvents.Count == 0)
        {
            Debug.LogError("Missing puzzle enable events on puzzle '" + Name + "'!");
        }

		for (int i = 0; i < PuzzleEnabledEvents.Count; i++)
		{
            if (PuzzleEnabledEvents[i] == null)
            {
                Debug.LogError($"{nameof(Puzzle)} {Name} has a null enable event!");
                continue;
            }
                
			PuzzleEnabledEvents[i].AddListener(() =>
			{
				// The lambda captures this puzzle. It reads save data when the event fires, not at
				// setup time.
				if (Singleton<SaveManager>.Instance.Data.PuzzleIsSolved(Name)) return;
                
                for (int j = 0; j < lockPuzzleVariables.Count; j++)
                {
                    // Any one true lock variable blocks enabling, and in that case none of the
                    // onEnable variables are set.
                    if (Singleton<SaveManager>.Instance.Data.GetBool(lockPuzzleVariables[j])) return;
                }

                for (int j = 0; j < onEnableVariables.Count; j++)
                {
					Singleton<SaveManager>.Instance.Data.SetVariable(onEnableVariables[j],true);
                }

                Singleton<PuzzleManager>.Instance.EnablePuzzle(this);
			});
		}

		for (int i = 0; i < PuzzleDisabledEvents.Length; i++)
		{
            TapeEvent e = PuzzleDisabledEvents[i];

            if(e == null)
            {
                Debug.LogError($"{nameof(Puzzle)} {Name} has a null disable event!");
                continue;
            }

			// Disabling does not check save data. PuzzleManager ignores it when the puzzle is not
			// active.
			e.AddListener(() =>
			{
				Singleton<PuzzleManager>.Instance.DisablePuzzle(this);
			});
		}
	}
}
