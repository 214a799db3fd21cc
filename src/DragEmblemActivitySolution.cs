/*
 * Lists the piece-to-slot pairs that together make one accepted arrangement of a
 * DragEmblemActivity.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DragEmblemActivitySolution : EmblemActivitySolution
{
    [System.Serializable]
    public class SlotPieceMatch
    {
        public DraggableEmblemPiece piece;
        public DraggableEmblemSlot slot;
    }

    public List<SlotPieceMatch> matches = new List<SlotPieceMatch>();
}
