/*
 * Owns the puzzle list, restores the active puzzle from save data at startup, and switches
 * puzzles. Only one puzzle is active at a time: enabling one first disables all the others, then
 * clears the table, places the new items, saves and refreshes furniture. Disabling clears the
 * active flag, removes objects from the TV trigger when it is idle, resets items and deactivates
 * the puzzle's tapes. Puzzles find the manager through the singleton when their events fire, so
 * Start must initialize them first.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class PuzzleManager : Singleton<PuzzleManager>
{	
	public Puzzle CurrentPuzzle;
	
	public RemoveHeldObjTrigger TVRemoveObjTrigger;
	
	public RemoveHeldObjTrigger TableRemoveObjTrigger;
	
	public Transform puzzleSfxSource;
	
	public Puzzle[] Puzzles;

	[Header("Debug")]
	public int goToPuzzleIndex;

	private void Start()
	{
		List<string> puzzleNames = new List<string>();
		
		Puzzle activePuzzle = null;
		
		// Puzzle names act as save keys. If two puzzles share a name, the later one becomes
		// CurrentPuzzle here.
		for (int i = 0; i < Puzzles.Length; i++)
		{
			// Check for missing puzzle names and duplicate names
			if (string.IsNullOrEmpty(Puzzles[i].Name))
				Debug.LogError("Puzzle manager has a puzzle with no name set on it! This can't happen!", gameObject);
			
			if (puzzleNames.Contains(Puzzles[i].Name))
				Debug.LogError("Duplicate puzzle name '" + Puzzles[i].Name + "' found in list of puzzles! This will fuck with saving! Don't do that!", gameObject);
				
			puzzleNames.Add(Puzzles[i].Name);
			
			Puzzles[i].Initalize();

			// If loading a puzzle from a save, flag the puzzle state as changed
			if (Puzzles[i].Name == Singleton<SaveManager>.Instance.Data.CurrentPuzzle)
			{
				Puzzles[i].PuzzleIsComplete = Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved;
				activePuzzle = Puzzles[i];
				CurrentPuzzle = Puzzles[i];
			}
		}
		
		// A solved save resumes from a solved tape. An unsolved save re-runs the first enable
		// event, which still passes the solved and lock checks, then resumes from a
		// previous-puzzle tape.
		if(activePuzzle != null)
		{
			if (activePuzzle.PuzzleIsComplete)
			{
				int tapeIndex = Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolvedTapeIndex;

				// A saved index past the end is reset to 0 and written back. Example: index 3 with
				// two tapes becomes 0.
				if (tapeIndex >= activePuzzle.SolvedPuzzleTapes.Count)
				{
					tapeIndex = 0;
					Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolvedTapeIndex = 0;
				}
				
				
				Debug.Log(activePuzzle.Name);

				if (activePuzzle.SolvedPuzzleTapes[tapeIndex] == null)
				{
					Debug.LogError("Trying to load complete tape for puzzle " + activePuzzle.Name + " but no solved tape is set on the puzzle!");
					return;
				}
				Singleton<TapeManager>.Instance.SetContinueTape(activePuzzle.SolvedPuzzleTapes[tapeIndex]);
			}
			else
			{
				// Requires at least one enable event.
				activePuzzle.PuzzleEnabledEvents[0].Run();
				
				if (activePuzzle.PreviousPuzzleTapes.Count > 0)
				{
					int tapeIndex = Singleton<SaveManager>.Instance.Data.PreviousPuzzleSolvedTapeIndex;

					if (tapeIndex >= activePuzzle.PreviousPuzzleTapes.Count)
					{
						tapeIndex = 0;
						Singleton<SaveManager>.Instance.Data.PreviousPuzzleSolvedTapeIndex = 0;
					}

					if (activePuzzle.PreviousPuzzleTapes[tapeIndex] == null)
					{
						Debug.LogError("Trying to load previous tape for puzzle " + activePuzzle.Name + " but no solved tape is set on the puzzle!");
						return;
					}

					Singleton<TapeManager>.Instance.SetContinueTape(activePuzzle.PreviousPuzzleTapes[tapeIndex]);
				}
				else
					Debug.LogError("Previous puzzle tape not set on puzzle " + activePuzzle.Name, gameObject);
			}
		
		}
	}

	/// <summary>
	/// A puzzle that is already active is ignored. Otherwise others are disabled first, so their
	/// items are reset before this puzzle's items are placed.
	/// </summary>
	public void EnablePuzzle(Puzzle puzzle)
	{
		if (puzzle.isActive)
		{
			Debug.Log("Puzzle enable event for puzzle '" + puzzle.Name + "' was run, but puzzle is already enabled.");
			return;
		}

		DisableAllPuzzles();
			
		Debug.Log("ENABLE PUZZLE: " + puzzle.Name);
		
		CurrentPuzzle = puzzle;
		
		ClearTable();
		
		for (int i = 0; i < puzzle.PuzzleItems.Length; i++)
			puzzle.PuzzleItems[i].Initialize();
		
		puzzle.isActive = true;

		AudioManager.PlaySFX(puzzle.startSfx, null, puzzleSfxSource);

		// Update save data
		Singleton<SaveManager>.Instance.Data.CurrentPuzzle = puzzle.Name;
		// Marks the new puzzle as unsolved and saves at once, so a reload resumes here.
		Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved = false;
		Singleton<SaveManager>.Instance.Save(true);
		
		// Update furniture state
		Singleton<FurnitureManager>.Instance.UpdateState();
	}
	
	/// <summary>
	/// The flag is cleared before the routine starts, so a second call does nothing.
	/// </summary>
	public void DisablePuzzle(Puzzle puzzle)
	{
		if(!puzzle.isActive)
			return;
		
		Debug.Log("DISABLE PUZZLE: " + puzzle.Name, gameObject);
		
		puzzle.isActive = false;

		// The routine has no yield return, so StartCoroutine runs it to the end before returning.
		StartCoroutine(DisablePuzzleRoutine(puzzle));
	}

	public void DisableAllPuzzles()
	{
		for (int i = 0; i < Puzzles.Length; i++)
			if (Puzzles[i].isActive)
				DisablePuzzle(Puzzles[i]);
	}
	
	public void ClearTable()
	{
		TableRemoveObjTrigger.RemoveObjectsInstantly();
	}

	public IEnumerator DisablePuzzleRoutine(Puzzle puzzle)
	{
		if (TVRemoveObjTrigger == null)
		{
			Debug.LogError("TV object removal trigger not set on puzzle manager!", gameObject);
			yield break;
		}
		
		// Removal starts only when the trigger's coroutine is not already running.
		if(TVRemoveObjTrigger.ResetHoldableCoroutine == null)
			TVRemoveObjTrigger.RemoveObjectsInTrigger();

		for (int i = 0; i < puzzle.PuzzleItems.Length; i++)
		{
			PuzzleItem item = puzzle.PuzzleItems[i];
			
			item.Reset();
			
			if (item.HideOnDisable)
				item.Item.gameObject.SetActive(false);
		}
		
		Debug.Log("DISABLE PUZZLE: " + puzzle.Name);
		
		for (int i = 0; i < puzzle.PreviousPuzzleTapes.Count; i++)
		{
			Debug.Log("Disable tape: " + puzzle.PreviousPuzzleTapes[i].gameObject.name);
			puzzle.PreviousPuzzleTapes[i].gameObject.SetActive(false);
		}
		
		for (int i = 0; i < puzzle.OtherTapesToDisable.Count; i++)
		{
			Debug.Log("Disable tape: " + puzzle.OtherTapesToDisable[i].gameObject.name);
			puzzle.OtherTapesToDisable[i].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// A debug jump with no bounds check on index. It goes through the first enable event, so
	/// solved or locked puzzles still stay disabled.
	/// </summary>
	public void GoToPuzzle(int index)
	{
		DisableAllPuzzles();

		Puzzles[index].PuzzleEnabledEvents[0].Run();

		Debug.Log("Go to puzzle: " + Puzzles[index].Name);
	}

	public string tapeEventFolder = "Assets/Resources/Data/TapeEvent";
}
