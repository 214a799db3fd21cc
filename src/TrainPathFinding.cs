/*
 * Pairs a train piece with one path and its endpoints, forwarding distance and rotation.
 */
using UnityEngine;

public class TrainPathFinding
{
    public TrainPiece piece;
    public TrainPiecePath path;
    public Vector2 startPoint;
    public Vector2 endPoint;

    public float addedDistance => path.addedDistance;
    public float rotation => piece.rotation;
}
