/*
 * One cell of a train-set grid: it tracks the train pieces that cover it and turns clicks into
 * placing pieces, picking them up, or setting and taking back the engine. A piece is assigned to
 * the cell it is dropped on. It is also listed in every other cell that its rotated occupiedSpaces
 * reach, so one piece can sit in several cells' lists. UpdateClickable reruns whenever the held
 * item or a cell's pieces change, and tints the cell green or red to match. While the train set is
 * not interactable, a click can only take the engine back.
 */
using FMODUnity;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GridPoint : Resettable
{
	public Vector2 position;

	public TrainSet trainSet;

	public List<TrainPiece> pieces;

	public bool open;

	public MeshRenderer meshRenderer;

	public ClickableObject clickable;

	private void Awake()
	{
		clickable.OnClickUpEvent += OnClick;
	}

	public override void OnHeldItemChanged(HoldableObject item)
	{
		UpdateClickable();
	}

	public void UpdateClickable()
	{
		HoldableObject heldObject = Singleton<PlayerInputController>.Instance.HeldObject;
		if (pieces.Count > 0)
		{
			// Only the first listed piece is checked. A Start piece stays clickable while the
			// engine is held so the engine can be set on it. Otherwise an occupied cell is
			// clickable only with empty hands and a non-static first piece.
			if (pieces[0].type == TrainPieceType.Start && heldObject != null && heldObject is TrainEngine)
			{
				clickable.SetClickable(state: true);
			}
			else if (pieces[0].isStatic || heldObject != null)
			{
				clickable.SetClickable(state: false);
			}
			else if (heldObject == null)
			{
				clickable.SetClickable(state: true);
			}
		}
		else if (heldObject != null && heldObject is TrainPiece)
		{
			clickable.SetClickable(state: true);
		}
		else
		{
			clickable.SetClickable(state: false);
		}
		UpdateColor(clickable.CanClick);
	}

	public void OnClick(GameObject go)
	{
		if (!trainSet.interactable)
		{
			// The engine is taken back only when the piece its path starts on is listed in this
			// cell.
			if (TrainEngine.Instance.path != null && pieces.Contains(TrainEngine.Instance.path.piece))
			{
				TrainEngine.Instance.UnassignStart();
				Singleton<PlayerInputController>.Instance.PutHoldableObjectIntoPlayersHand(TrainEngine.Instance, false);
			}
			return;
		}
		if (Singleton<PlayerInputController>.Instance.HeldObject is TrainEngine trainEngine)
		{
			// The engine goes onto the first Start piece found. With none here, nothing happens
			// and the engine stays in hand.
			for (int i = 0; i < pieces.Count; i++)
			{
				if (pieces[i].type == TrainPieceType.Start)
				{
					Singleton<PlayerInputController>.Instance.DropHeldObject(activatePhysics: false, usePhysicsVomit: false);
					trainEngine.AssignStart(pieces[i]);
					break;
				}
			}
		}
		else if (Singleton<PlayerInputController>.Instance.HeldObject is TrainPiece trainPiece)
		{
			// Every piece already here must accept the new one. One refusal cancels the drop
			// before any sound plays or the hand empties.
			for (int j = 0; j < pieces.Count; j++)
			{
				if (!pieces[j].IsCompatible(trainPiece))
				{
					return;
				}
			}
			AudioManager.PlaySFX(trainPiece.placeSfx, null, transform);
			Singleton<PlayerInputController>.Instance.DropHeldObject(activatePhysics: false, usePhysicsVomit: false);
			AssignPiece(trainPiece, trainPiece.rotation);
		}
		else
		{
			// With empty hands, taking the engine back wins over picking up pieces.
			if (TrainEngine.Instance.path != null && pieces.Contains(TrainEngine.Instance.path.piece))
			{
				TrainEngine.Instance.UnassignStart();
				Singleton<PlayerInputController>.Instance.PutHoldableObjectIntoPlayersHand(TrainEngine.Instance, false);
				return;
			}
			if (pieces.Count <= 0)
			{
				return;
			}
			for (int k = 0; k < pieces.Count; k++)
			{
				// Each non-static piece is offered to the hand, and it is unassigned only if the
				// hand accepted it.
				if (!pieces[k].isStatic && Singleton<PlayerInputController>.Instance.PutHoldableObjectIntoPlayersHand(pieces[k], true))
				{
					UnassignPiece(pieces[k]);
				}
			}
		}
	}

	public void AssignPiece(TrainPiece piece, float rotation, bool isStatic = false)
	{
		if (piece == null)
		{
			Debug.LogError("Piece is null", gameObject);
			return;
		}
		piece.AssignGridPoint(this);
		// A static piece is also made unpickable and unclickable, so only a later AssignPiece call
		// can change it.
		piece.isStatic = isStatic;
		if (isStatic)
		{
			piece.canPickUp = false;
			piece.Clickable.SetClickable(state: false);
		}
		pieces.Add(piece);
		PlacePiece(piece.gameObject, rotation, parent: true);
		for (int i = 0; i < piece.occupiedSpaces.Count; i++)
		{
			// Each offset is turned about z by minus the rotation and moved to this cell. For
			// example, with rotation 90, offset (1,0) becomes about (0,-1), and at position (2,3)
			// that gives cell (2,2). Cells outside the grid return null and are skipped.
			Vector2 cell = Quaternion.Euler(0f, 0f, 0f - rotation) * piece.occupiedSpaces[i];
			cell += position;
			GridPoint point = trainSet.GetPoint(cell);
			if (point != null)
			{
				point.pieces.Add(piece);
				point.UpdateClickable();
			}
		}
		// This cell refreshes last, after every covered cell has its new list.
		UpdateClickable();
	}

	public void UpdateColor(bool clickable)
	{
		meshRenderer.material.color = (clickable ? Color.green : Color.red);
	}

	public void UnassignPiece(TrainPiece piece)
	{
		piece.AssignGridPoint(null);
		// AssignPiece listed the piece in every cell it covers, so each of them lets it go.
		for (int i = 0; i < trainSet.points.Count; i++)
		{
			// Remove returns true only where the piece was listed, so only those cells refresh.
			if (trainSet.points[i].pieces.Remove(piece))
			{
				trainSet.points[i].UpdateClickable();
			}
		}
	}

	public void PlacePiece(GameObject gameObject, float rotation, bool parent)
	{
		if (parent)
		{
			gameObject.transform.parent = transform;
		}
		// The piece snaps to the cell's position and rotation, then turns about its local y axis
		// by the rotation in degrees. Its physics is switched off so it stays in place.
		gameObject.transform.position = transform.position;
		gameObject.transform.rotation = transform.rotation;
		gameObject.transform.localEulerAngles += new Vector3(0f, rotation, 0f);
		TrainPiece trainPiece = gameObject.GetComponent<TrainPiece>();
		if (trainPiece)
		{
			trainPiece.rotation = rotation;
			trainPiece.TogglePhysics(enabled: false);
		}
	}

	public void SetOpen(bool state)
	{
		open = state;
	}
}
