/*
 * Marks a place on a path that holds at most one piece; pieces set it through SetPiece when they
 * take or leave it, and the gizmo is drawn at 1.25 times slotSize.
 */
using UnityEngine;

public class DraggableEmblemSlot : MonoBehaviour
{
    public float slotSize = 0.2f;
    public Color slotColor;

    [HideInInspector]
    public DraggableEmblemPath path;
    [HideInInspector]
    public DraggableEmblemPiece piece;

    public void SetPiece(DraggableEmblemPiece piece)
    {
        this.piece = piece;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = slotColor;
        Gizmos.DrawWireSphere(transform.position, slotSize * 1.25f);

        Gizmos.color = Color.white;
    }
}
