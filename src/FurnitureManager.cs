/*
 * Shows or hides groups of room props to suit the current puzzle. UpdateState first turns the
 * long-table chairs on and the yellow tape off. A switch on the puzzle id then sets the left and
 * right table props and the train set. A last check hides the left table whenever the train set is
 * active. Showing the train set through SetTrainSetVisible also writes a save flag that locks it
 * for the playthrough, so the order of these calls matters.
 */
using System.Collections.Generic;
using UnityEngine;

public class FurnitureManager : Singleton<FurnitureManager>
{
	public List<GameObject> leftTableProps;

	public List<GameObject> rightTableProps;

	public List<GameObject> longTableChairs;

	public List<GameObject> yellowTape;

	public void UpdateState()
	{
		GameObject trainSet = Singleton<GameManager>.Instance.trainSet.gameObject;
		SetLongTableChairsVisible(state: true);
		SetYellowTapeVisible(state: false);
		Debug.Log("Setup furniture: " + Singleton<PuzzleManager>.Instance.CurrentPuzzle.Id);
		switch (Singleton<PuzzleManager>.Instance.CurrentPuzzle.Id)
		{
		case PuzzleId.TrainSet:
			SetLeftTableVisible(state: false);
			break;
		case PuzzleId.TreasureHunt:
			SetRightTableVisible(state: false);
			SetLeftTableVisible(state: false);
			// This deactivates the object directly and writes no save flag, which is what
			// SetTrainSetVisible(false) would also do.
			trainSet.SetActive(false);
			break;
		case PuzzleId.Microfiche:
			SetRightTableVisible(state: true);
			SetLeftTableVisible(state: false);
			SetTrainSetVisible(state: true);
			break;
		case PuzzleId.ActivityBlock:
			// Without the completed flag, this puzzle leaves the train set in whatever state it
			// already had.
			if (Singleton<SaveManager>.Instance.Data.GetBool(TalmeRa.Dorvodor.SecondGame.SaveVariables.CompletedTrainSet))
			{
				SetTrainSetVisible(state: true);
			}
			break;
		case PuzzleId.PopUpBook:
			SetRightTableVisible(state: true);
			SetLeftTableVisible(state: true);
			SetTrainSetVisible(state: false);
			SetLongTableChairsVisible(state: false);
			break;
		case PuzzleId.Frog:
			SetRightTableVisible(state: true);
			SetTrainSetVisible(state: true);
			break;
		// The position of the default label has no effect, so PiggyBank still reaches its own
		// case. TrainSet, ActivityBlock and PiggyBank leave the right table as it was.
		default:
			SetRightTableVisible(state: true);
			break;
		case PuzzleId.PiggyBank:
			SetYellowTapeVisible(state: true);
			break;
		}
		// This runs after the switch, so it overrides any case that showed the left table. For
		// example, Frog turns the train set on, so its left table ends hidden.
		if (trainSet.activeSelf)
		{
			SetLeftTableVisible(state: false);
		}
	}

	public void SetLeftTableVisible(bool state)
	{
		for (int i = 0; i < leftTableProps.Count; i++)
		{
			leftTableProps[i].SetActive(state);
		}
	}

	public void SetRightTableVisible(bool state)
	{
		for (int i = 0; i < rightTableProps.Count; i++)
		{
			rightTableProps[i].SetActive(state);
		}
	}

	public void SetLongTableChairsVisible(bool state)
	{
		for (int i = 0; i < longTableChairs.Count; i++)
		{
			longTableChairs[i].SetActive(state);
		}
	}

	public void SetYellowTapeVisible(bool state)
	{
		for (int i = 0; i < yellowTape.Count; i++)
		{
			yellowTape[i].SetActive(state);
		}
	}

	public void SetTrainSetVisible(bool state)
	{
		Singleton<GameManager>.Instance.trainSet.gameObject.SetActive(state);
		if (state)
		{
			Singleton<SaveManager>.Instance.Data.SetVariable(TalmeRa.Dorvodor.SecondGame.SaveVariables.LockTrainSetForPlaythrough, true);
		}
	}
}
