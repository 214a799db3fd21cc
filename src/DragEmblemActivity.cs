/*
 * Builds a drag-the-emblem puzzle from its child hierarchy and checks it against the configured
 * solutions. Setup collects every path and its slots. It moves each slot's single piece onto the
 * slot's pose under a new "Emblems" object and links the piece, path and slot to one another. It
 * also copies the drag settings onto the piece and subscribes CheckPieces to its release. Pieces
 * named in the first solution are then tinted with their target slot's color. Each release
 * re-scores every solution and raises onCheckSolution with pass or fail for each one.
 */
using System.Collections.Generic;
using UnityEngine;

public class DragEmblemActivity : EmblemActivity
{
    [HideInInspector] public List<DraggableEmblemPath> paths = new List<DraggableEmblemPath>();
    [HideInInspector] public List<DraggableEmblemPiece> pieces = new List<DraggableEmblemPiece>();
    public List<DragEmblemActivitySolution> solutions = new List<DragEmblemActivitySolution>();

    /// <summary>
    /// These three values are copied onto each piece in Setup, so later changes here do not reach
    /// the pieces.
    /// </summary>
    public float maxMoveDistance = 1f;
    public float intersectionPadding = 0.1f;
    public float cameraDistancePlane = 2;

    public override void Setup()
    {
        base.Setup();

        //sync up all ID systems
        paths = new List<DraggableEmblemPath>(GetComponentsInChildren<DraggableEmblemPath>());

        //place all pieces in their starting slots and index them into the list
        pieces = new List<DraggableEmblemPiece>();

        //initalize pieces
        Transform emblemParent = new GameObject("Emblems").transform;
        emblemParent.SetParent(this.transform);
        emblemParent.localPosition = Vector3.zero;
        emblemParent.localRotation = Quaternion.identity;

        for (int i = 0; i < paths.Count; i++)
        {
            paths[i].slots = new List<DraggableEmblemSlot>(paths[i].GetComponentsInChildren<DraggableEmblemSlot>());

            for (int j = 0; j < paths[i].slots.Count; j++)
            {
                DraggableEmblemSlot slot = paths[i].slots[j];
                slot.path = paths[i];

                // This local list shadows the pieces field; registered pieces go into this.pieces.
                List<DraggableEmblemPiece> pieces = new List<DraggableEmblemPiece>(slot.GetComponentsInChildren<DraggableEmblemPiece>());
                // A slot holding two or more pieces is logged and none of its pieces are
                // registered.
                if(pieces.Count > 1)
                {
                    Debug.LogError("Cannot have more than one piece assigned to a slot.", this.gameObject);
                } else if (pieces.Count == 1)
                {
                    DraggableEmblemPiece piece = pieces[0];

                    slot.SetPiece(piece);

                    piece.transform.position = slot.transform.position;
                    piece.transform.rotation = slot.transform.rotation;
                    // SetParent keeps the world pose by default, so the piece stays on the slot
                    // after leaving it.
                    piece.transform.SetParent(emblemParent);

                    piece.SetPath(paths[i]);
                    piece.SetSlot(slot);

                    //transfer variables
                    piece.maxMoveDistance = maxMoveDistance;
                    piece.intersectionPadding = intersectionPadding;
                    piece.cameraDistancePlane = cameraDistancePlane;

                    piece.onRelease += CheckPieces;

                    this.pieces.Add(piece);
                }
            }
        }

        // Only the first solution decides piece colors.
        if(solutions.Count > 0)
        {
            for (int i = 0; i < solutions[0].matches.Count; i++)
            {
                solutions[0].matches[i].piece.pieceColor = solutions[0].matches[i].slot.slotColor;
            }
        }
    }

    public override void SetClickable(bool enablePieces, bool enableInteractCollider)
    {
        base.SetClickable(enablePieces, enableInteractCollider);

        for (int i = 0; i < pieces.Count; i++)
        {
            // The pieces always get true as the second argument, whatever enableInteractCollider
            // is.
            pieces[i].SetClickable(enablePieces, true);
        }
    }

    /// <summary>
    /// Scores every registered piece, not only the one that was released.
    /// </summary>
    void CheckPieces(DraggableEmblemPiece piece)
    {
        //check solutions
        for (int i = 0; i < solutions.Count; i++)
        {
            int correctPieces = 0;
            for (int j = 0; j < solutions[i].matches.Count; j++)
            {
                DragEmblemActivitySolution.SlotPieceMatch slotPiece = solutions[i].matches[j];

                for (int k = 0; k < pieces.Count; k++)
                {
                    // A match counts when that piece currently sits in that slot; for example, 2
                    // of 3 matches in place gives 2 >= 3, so the solution reports false.
                    if(pieces[k] == slotPiece.piece && pieces[k].currentSlot == slotPiece.slot)
                    {
                        correctPieces += 1;
                    }
                }
            }

            // A solution with no matches gives 0 >= 0 and always reports completed.
            bool completed = correctPieces >= solutions[i].matches.Count;
            if (completed)
            {
                Debug.Log("All correct: " + completed);
                onCheckSolution?.Invoke(this, solutions[i], true);
            }
            else
            {
                onCheckSolution?.Invoke(this, solutions[i], false);
            }
        }

    }
}
