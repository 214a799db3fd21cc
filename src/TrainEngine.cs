/*
 * Moves one engine along a grid of track pieces and grades the run. AssignStart puts it on a start
 * piece and locks the set. Each Update advances a 0–1 progress value on the current path, and once
 * that passes 1, GetNextTile finds the connecting path in the neighbouring cell. CheckStopTrain
 * records stations on the way and ends the run at an end station by checking them against the
 * required count and order. UnassignStart is the shared exit for both crashes and finishes.
 */
using FMODUnity;
using TalmeRa.Dorvodor.SecondGame;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrainEngine : HoldableObject
{
    public static TrainEngine Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TrainEngine>();
            }
            return _instance;
        }
    }

    private static TrainEngine _instance;

    [Header("Train Engine")]
    private TrainSet trainSet;
    /// <summary>
    /// Progress per second measured in pieces: at 1 the engine crosses one whole piece each second.
    /// </summary>
    public float distancePerSecond;
    public float fallOffForce = 5f;
    public Vector3 trackOffset;
    private List<TrainPiece> stations = new List<TrainPiece>();
    public List<TrainPieceType> requiredStationOrder = new List<TrainPieceType>()
    {
        TrainPieceType.Paris,
        TrainPieceType.Mexico,
        TrainPieceType.London
    };

    /// <summary>
    /// Progress on the current path from 0 to 1; end stations stop the train at 0.5.
    /// </summary>
    private float currentDistanceOnPiece;
    private Vector3 previousPosition;
    public TrainPathFinding path = new TrainPathFinding();

    public List<StationSfx> stationSfx = new List<StationSfx>();
    public EventReference engineSfx;
    public EventReference crashSfx;
    public EventReference correctEndSfx;
    public EventReference incorrectEndSfx;
    public EventReference secretEndSfx;
    private void Update()
    {
        UpdatePosition();
    }

    /// <summary>
    /// Clearing stations scores each run from scratch, and marking the set not interactable keeps
    /// it locked until UnassignStart.
    /// </summary>
    public void AssignStart(TrainPiece start)
    {
        path = CreatePath(start.paths[0].pointA, start.paths[0].pointB, start, start.paths[0]);
        trainSet = start.gridPoint.trainSet;

        currentDistanceOnPiece = 0;
        stations.Clear();
        
        transform.position = start.GetPositionOnPath(0, path.startPoint, path.endPoint, path.addedDistance);
        previousPosition = transform.position;
        transform.rotation = start.transform.rotation;

        TogglePhysics(false);
        trainSet.SetInteractable(false);

        AudioManager.PlaySFX(engineSfx, attachedToTransform: transform);
    }

    /// <summary>
    /// Clearing trainSet stops UpdatePosition on later frames, and clearing path makes
    /// CheckStopTrain return false.
    /// </summary>
    public void UnassignStart()
    {
        trainSet.SetInteractable(true);

        trainSet = null;
        path = null;

        TogglePhysics(true);

        AudioManager.StopSFX(engineSfx);
    }

    private void UpdatePosition()
    {
        if (trainSet != null)
        {
            if (CheckStopTrain(currentDistanceOnPiece))
            {
                return;
            }

            // Example: distancePerSecond 2 and a 0.6 s frame add 1.2, so progress 0.5 becomes 1.7,
            // one boundary is crossed and the engine lands at 0.7 on the next piece.
            float moveDistance = distancePerSecond * Time.deltaTime;
            currentDistanceOnPiece += moveDistance;

            if (currentDistanceOnPiece >= 1)
            {
                // A loop so that a long frame can cross several pieces, with each pass keeping the
                // leftover progress.
                while (currentDistanceOnPiece >= 1)
                {
                    TrainPathFinding newPath = GetNextTile();
                    if (newPath != null)
                    {
                        path = newPath;
                        // The leftover before subtraction is the progress already made on the new
                        // piece.
                        if (CheckStopTrain(currentDistanceOnPiece - 1))
                        {
                            return;
                        }
                    }
                    else
                    {
                        // No connecting track: the engine is released and pushed forward so it
                        // falls off the layout.
                        UnassignStart();
                        HeldObjRigidbody.AddForce(transform.forward * fallOffForce, ForceMode.Impulse);

                        AudioManager.PlaySFX(crashSfx, attachedToTransform: transform);

                        return;
                    }
                    currentDistanceOnPiece -= 1;
                }
            }

            MoveToPosition(currentDistanceOnPiece);
        }
    }

    /// <summary>
    /// Returns true only when the run has ended. Station pieces are recorded the first time they
    /// are reached and never stop the train. End stations wait for progress 0.5, snap there, grade
    /// the run and call UnassignStart.
    /// </summary>
    public bool CheckStopTrain(float currentDistance)
    {
        if (path != null)
        {
            if (path.piece.type == TrainPieceType.Station || path.piece.type == TrainPieceType.Paris || path.piece.type == TrainPieceType.Mexico || path.piece.type == TrainPieceType.London)
            {
                if (!stations.Contains(path.piece))
                {
                    stations.Add(path.piece);

                    AudioManager.PlaySFX(GetStationSfx(path.piece.type), attachedToTransform: path.piece.transform);

                    Debug.Log(stations.Count.ToString() + " : " + path.piece.type.ToString());
                }

                return false;
            }
            else if (path.piece.type == TrainPieceType.EndStation || path.piece.type == TrainPieceType.SecretEndStation)
            {
                if (currentDistance >= 0.5f)
                {
                    MoveToPosition(0.5f);

                    // The run passes only with exactly requiredStationCount recorded stations
                    // whose types match requiredStationOrder index by index; a generic Station
                    // piece is recorded and compared like the named ones.
                    if (stations.Count == trainSet.requiredStationCount)
                    {
                        bool correctStationOrder = true;
                        for (int i = 0; i < stations.Count; i++)
                        {
                            if (stations[i].type != requiredStationOrder[i])
                            {
                                correctStationOrder = false;
                            }
                        }

                        if (correctStationOrder)
                        {
                            trainSet.GiveTape(path.piece);

                            if (path.piece.type == TrainPieceType.EndStation)
                            {
                                if (DorvodorSteamworks.Instance != null)
                                {
                                    DorvodorSteamworks.Instance.UnlockAchievement("TRAIN_ACHIEVEMENT_1_2");
                                }

                                AudioManager.PlaySFX(correctEndSfx);
                            }
                            else if (path.piece.type == TrainPieceType.SecretEndStation)
                            {
                                AudioManager.PlaySFX(secretEndSfx);
                            }
                        }
                        else
                        {
                            AudioManager.PlaySFX(incorrectEndSfx);
                        }
                    }
                    else
                    {
                        AudioManager.PlaySFX(incorrectEndSfx);
                    }

                    UnassignStart();

                    return true;
                }
            }
        }

        return false;
    }

    public EventReference GetStationSfx(TrainPieceType station)
    {
        for (int i = 0; i < stationSfx.Count; i++)
        {
            if (stationSfx[i].station == station)
            {
                return stationSfx[i].sfx;
            }
        }

        Debug.Log("Cannot find sfx for " + station.ToString());

        return new EventReference();
    }

    /// <summary>
    /// The engine turns only when it actually moved and the new heading lies within 60 degrees of
    /// its current forward (dot at least 0.5), so a sharp or backward step leaves the facing as it
    /// was. trackOffset is rotated by the facing from before this update.
    /// </summary>
    private void MoveToPosition(float distanceOnPiece)
    {
        Vector3 newPosition = path.piece.GetPositionOnPath(distanceOnPiece, path.startPoint, path.endPoint, path.addedDistance);

        Vector3 direction = (newPosition - previousPosition).normalized;
        float dot = Vector3.Dot(transform.forward, direction);

        transform.position = newPosition + transform.rotation * trackOffset;
        if (Vector3.Distance(newPosition, previousPosition) > 0 && dot >= 0.5f)
        {
            transform.forward = newPosition - previousPosition;
        }

        previousPosition = newPosition;
    }

    /// <summary>
    /// The exit point, in half-cell units, is rotated into grid space and added to the cell
    /// coordinate: an exit of (0,1) at rotation 90 becomes (1,0), one cell along x. A neighbour
    /// path connects when one of its ends, rotated by its piece's rotation, equals the reverse,
    /// here (−1,0), and the path is oriented to start at that end. Unity's approximate Vector2
    /// equality absorbs rotation rounding. Null means the next cell is off the grid or nothing
    /// connects.
    /// </summary>
    private TrainPathFinding GetNextTile()
    {
        Vector2 pathEnd = Quaternion.Euler(0, 0, -path.rotation) * path.endPoint;
        Vector2 nextPoint = path.piece.gridPoint.position + pathEnd;
        GridPoint point = trainSet.GetPoint(nextPoint);

        if (point == null)
        {
            return null;
        }

        foreach (TrainPiece piece in point.pieces)
        {
            foreach (TrainPiecePath newPath in piece.paths)
            {
                Vector2 newStart = Quaternion.Euler(0, 0, -piece.rotation) * newPath.pointA;
                Vector2 newEnd = Quaternion.Euler(0, 0, -piece.rotation) * newPath.pointB;

                if (newStart == -pathEnd)
                {
                    return CreatePath(newPath.pointA, newPath.pointB, piece, newPath);
                }
                else if (newEnd == -pathEnd)
                {
                    return CreatePath(newPath.pointB, newPath.pointA, piece, newPath);
                }
            }
        }

        return null;
    }

    public TrainPathFinding CreatePath(Vector2 start, Vector2 end, TrainPiece piece, TrainPiecePath path)
    {
        TrainPathFinding path_01 = new TrainPathFinding();
        path_01.piece = piece;
        path_01.path = path;
        path_01.endPoint = end;
        path_01.startPoint = start;
        return path_01;
    }

    [Serializable]
    public struct StationSfx
    {
        public EventReference sfx;
        public TrainPieceType station;
    }
}
