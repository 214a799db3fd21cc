/*
 * Defines a placeable track piece, the curve its paths follow, and the grid that holds pieces and
 * saves their layout. While a piece is held, a hidden ghost copy follows the mouse onto clickable
 * grid points as a preview, and Use turns the piece in 90 degree steps. GetPositionOnPath turns
 * 0–1 progress into a world point, and the gizmos sample the same formula. TrainSet rebuilds its
 * grid from serialized save data on Awake, TrainSetSaveData writes the layout back, and GiveTape
 * hands out the reward when a run ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using TalmeRa.Dorvodor.SecondGame;
using FMODUnity;
using FMOD.Studio;

/// <summary>
/// A route across a piece. pointA and pointB are in half-cell units on the piece's local plane,
/// with y mapping to world z, so (±1,0) and (0,±1) are edge midpoints. segments only sets gizmo
/// sampling, and addedDistance bends the curve.
/// </summary>
[System.Serializable]
public class TrainPiecePath
{
    public Vector2 pointA;
    public Vector2 pointB;
    public float segments = 5;
    public float addedDistance;
}

public class TrainPiece : HoldableObject
{
    [Header("Train Piece")]
    public EventReference placeSfx;
    public bool isStatic = false;
    [SerializeField] public float gridSize = 1;
    public float heightOffset;
    public List<TrainPiecePath> paths = new List<TrainPiecePath>();
    public List<Vector2> occupiedSpaces;
    public TrainPieceType type;

    public float gizmoOffset = 0.02f;

    /// <summary>
    /// Degrees, cycled by Use through 0, 90, 180 and 270; the engine reads it to match path ends
    /// between cells.
    /// </summary>
    public float rotation;
    public GridPoint gridPoint;

    [FormerlySerializedAs("clonePrefab")] public GameObject ghostPrefab;
    public Material ghostMaterial;
    public LayerMask ClickableLayerMask;

    private bool isHeld;
    private GameObject clone;
    private GridPoint clonePoint;

    public AnimationClip ejectTapeClip;
    public Transform tapeHolderTransform;

    /// <summary>
    /// Static pieces go unclickable, though a static Start piece is made clickable again while the
    /// engine is held. Holding this piece creates the ghost, which stays hidden until Update finds
    /// a grid point; holding anything else destroys a leftover ghost.
    /// </summary>
    public override void OnHeldItemChanged(HoldableObject item)
    {
        if (isStatic)
        {
            Clickable.SetClickable(false);
        }

        if (item != null)
        {
            if (item is TrainEngine)
            {
                if (type == TrainPieceType.Start)
                {
                    Clickable.SetClickable(true);
                }
            }
        }

        if (item == this)
        {
            isHeld = true;

            clone = CreateGhost();
            clone.SetActive(false);
        }
        else if (clone || isHeld)
        {
            isHeld = false;
            Destroy(clone);
        }
    }

    private void Update()
    {
        if (Time.timeScale <= 0)
        {
            return;
        }

        if (isHeld)
        {
            float distance = PlayerInputController.Instance.MouseInteractDist;
            float distanceMult = PlayerInputController.Instance.ExtendedMouseInteractDistMultiplier;
            Ray screenPosRay = PlayerCamera.Instance.Cam.ScreenPointToRay(Input.mousePosition);

            // Reach grows when aiming down: a ray y of −0.5 gives (5)² = 25, so a reach of 3 with
            // multiplier 1 becomes 3 + 3·0.25 = 3.75. Aiming straight down (y = −1) doubles it.
            float clickDistance = distance;
            float verticalDirection = screenPosRay.direction.normalized.y;
            if (verticalDirection < 0)
            {
                verticalDirection = Mathf.Pow(-verticalDirection * 10f, 2f);
                clickDistance += (clickDistance * (verticalDirection / 100f) * distanceMult);
            }

            // A miss leaves hit with no collider, which the check below handles.
            Physics.Raycast(screenPosRay, out RaycastHit hit, clickDistance, ClickableLayerMask);

            // Stays true when no clickable grid point was hit, which hides the ghost.
            bool foundValidPos = true;
            if (hit.collider != null)
            {
                GridPoint point = hit.collider.GetComponent<GridPoint>();
                if (point && point.clickable.CanClick)
                {
                    clonePoint = point;
                    clone.SetActive(true);

                    point.PlacePiece(clone, rotation, false);

                    foundValidPos = false;
                }
            }

            if (foundValidPos)
            {
                clonePoint = null;
                clone.SetActive(false);
            }
        }
    }

    public void AssignGridPoint(GridPoint gridPoint)
    {
        this.gridPoint = gridPoint;
    }

    /// <summary>
    /// Once placed, clicks go to the grid point holding the piece; otherwise the piece acts as a
    /// normal holdable.
    /// </summary>
    public override void Event_OnClick(GameObject clickedObject)
    {
        if (gridPoint != null)
        {
            gridPoint.OnClick(gameObject);
        }
        else
        {
            base.Event_OnClick(clickedObject);
        }
    }

    /// <summary>
    /// Only the first MeshRenderer among the children takes the ghost material.
    /// </summary>
    private GameObject CreateGhost()
    {
        GameObject cloneObj = Instantiate(ghostPrefab);
        cloneObj.GetComponentInChildren<MeshRenderer>().material = ghostMaterial;
        return cloneObj;
    }

    /// <summary>
    /// Wraps 360 back to 0 so rotations stay between 0 and 270.
    /// </summary>
    public override void Use()
    {
        rotation += 90;
        if (rotation >= 360)
        {
            rotation = 0;
        }
    }

    /// <summary>
    /// Only Start and Right pieces pair, and only with the same type turned the opposite way:
    /// rotations 90 and 270 differ by 180 and match, while 0 and 270 do not. The exact comparison
    /// relies on rotations staying on multiples of 90.
    /// </summary>
    public bool IsCompatible(TrainPiece piece)
    {
        Debug.Log(piece.type.ToString() + " : " + type.ToString());

        if (type == TrainPieceType.Start || type == TrainPieceType.Right)
        {
            if (piece.type == type)
            {
                Debug.Log(piece.rotation.ToString() + " : " + rotation.ToString() + " : " + Mathf.Abs(piece.rotation - rotation).ToString());
                if (Mathf.Abs(piece.rotation - rotation) == 180)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Both edge points are taken relative to the piece centre. The first half of the path is built
    /// out from the start and the second half back from the end. Each half mixes a step along the
    /// straight chord with a step toward the centre, so t 0 gives the start edge and t 1 the end
    /// edge. heightOffset lifts the result.
    /// </summary>
    public Vector3 GetPositionOnPath(float normalizedDistance, Vector2 startPoint, Vector2 endPoint, float addedDistance)
    {
        Vector3 centerPosition = transform.position;

        GetPieceWorldPosition(startPoint, out var pieceStartWorldPosition);
        GetPieceWorldPosition(endPoint, out var pieceEndWorldPosition);

        pieceStartWorldPosition -= centerPosition;
        pieceEndWorldPosition -= centerPosition;

        Vector3 outPosition = Vector3.zero;

        Vector3 direction = (pieceEndWorldPosition - pieceStartWorldPosition).normalized;
        Vector3 direction_02 = (pieceStartWorldPosition - pieceEndWorldPosition).normalized;
        Vector3 startToCenter = -pieceStartWorldPosition.normalized;
        Vector3 endToCenter = -pieceEndWorldPosition.normalized;

        float offsetDist = Vector3.Distance(pieceStartWorldPosition, pieceEndWorldPosition);
        float dist_01 = offsetDist * normalizedDistance;
        float dist_02 = offsetDist * (1 - normalizedDistance);

        // Example for a straight piece with gridSize 1, start x −0.5, end x 0.5 and t 0.25:
        // centerPull is 0.5, the chord step is 0.25·0.5·0.5 = 0.0625 and the centre step is
        // 0.25·0.75 = 0.1875, so x = −0.25. At t 0.5 the else branch runs and gives x = 0.
        if (dist_01 < dist_02)
        {
            outPosition = pieceStartWorldPosition;
            // centerPull is 1 at the ends and 0 at the midpoint. It sets how much the position pulls
            // toward the centre versus along the straight line.
            float centerPull = Mathf.Abs(1f - (dist_01 / (offsetDist / 2)));
            outPosition += direction * (dist_01 + addedDistance) * (1f - centerPull) * 0.5f;
            outPosition += startToCenter * (dist_01) * (centerPull * 0.5f + 0.5f);
        }
        else
        {
            outPosition = pieceEndWorldPosition;
            float centerPull = Mathf.Abs(1f - (dist_02 / (offsetDist / 2)));
            outPosition += direction_02 * (dist_02 + addedDistance) * (1f - centerPull) * 0.5f;
            outPosition += endToCenter * (dist_02) * (centerPull * 0.5f + 0.5f);
        }

        outPosition += centerPosition;
        outPosition.y += heightOffset;

        return outPosition;
    }

    /// <summary>
    /// Each unit is half a grid cell, so with gridSize 1 the point (1,0) lands 0.5 along the
    /// piece's local x before the transform rotation and position are applied.
    /// </summary>
    private void GetPieceWorldPosition(Vector2 position, out Vector3 outPosition)
    {
        Vector3 temp = Vector3.zero;
        temp.x += position.x * (gridSize / 2);
        temp.z += position.y * (gridSize / 2);

        temp = transform.rotation * temp;
        temp += transform.position;

        outPosition = temp;
    }

    /// <summary>
    /// Samples the path formula at segments + 1 points and joins them with lines, all raised by
    /// gizmoOffset above the piece. With segments 5, the points fall at t = 0, 0.2 … 1.
    /// </summary>
    private void OnDrawGizmos()
    {
        Vector3 centerPosition = transform.position + Vector3.up * gizmoOffset;
        for (int i = 0; i < paths.Count; i++)
        {
            GetGizmoWorldPosition(paths[i].pointA, out var pieceStartWorldPosition);
            GetGizmoWorldPosition(paths[i].pointB, out var pieceEndWorldPosition);

            pieceStartWorldPosition -= centerPosition;
            pieceEndWorldPosition -= centerPosition;

            Vector3 outPosition = Vector3.zero;

            Vector3 startPosition = pieceStartWorldPosition + centerPosition;
            startPosition.y += heightOffset;

            Vector3 direction = (pieceEndWorldPosition - pieceStartWorldPosition).normalized;
            Vector3 direction_02 = (pieceStartWorldPosition - pieceEndWorldPosition).normalized;
            Vector3 startToCenter = -pieceStartWorldPosition.normalized;
            Vector3 endToCenter = -pieceEndWorldPosition.normalized;

            float offsetDist = Vector3.Distance(pieceStartWorldPosition, pieceEndWorldPosition);
            for (float i2 = 0; i2 <= paths[i].segments; i2++)
            {
                float dist_01 = offsetDist * (i2 / paths[i].segments);
                float dist_02 = offsetDist * (1 - i2 / paths[i].segments);

                if (dist_01 < dist_02)
                {
                    outPosition = pieceStartWorldPosition;
                    float centerPull = Mathf.Abs(1f - (dist_01 / (offsetDist / 2)));
                    outPosition += direction * (dist_01 + paths[i].addedDistance) * (1f - centerPull) * 0.5f;
                    outPosition += startToCenter * (dist_01) * (centerPull * 0.5f + 0.5f);
                }
                else
                {
                    outPosition = pieceEndWorldPosition;
                    float centerPull = Mathf.Abs(1f - (dist_02 / (offsetDist / 2)));
                    outPosition += direction_02 * (dist_02 + paths[i].addedDistance) * (1f - centerPull) * 0.5f;
                    outPosition += endToCenter * (dist_02) * (centerPull * 0.5f + 0.5f);
                }

                outPosition += centerPosition;
                outPosition.y += heightOffset;
                Gizmos.DrawWireSphere(outPosition, gridSize * 0.01f);

                Gizmos.DrawLine(startPosition, outPosition);
                startPosition = outPosition;
            }
        }

        // Also marks each path end with a larger sphere.
        void GetGizmoWorldPosition(Vector3 position, out Vector3 outPosition)
        {
            Vector3 temp = Vector3.zero;
            temp.x += position.x * (gridSize / 2);
            temp.z += position.y * (gridSize / 2);

            temp = transform.rotation * temp;
            temp += centerPosition;

            outPosition = temp;

            temp.y += heightOffset;
            Gizmos.DrawWireSphere(temp, gridSize * 0.1f);
        }
    }
}

/// <summary>
/// Maps a piece type to the prefab TrainSet instantiates when loading that type.
/// </summary>
[System.Serializable]
public class PiecePrefabs
{
    public TrainPieceType type;
    public GameObject prefab;
}

/// <summary>
/// Holds no position; the enclosing GridPointSaveData supplies it.
/// </summary>
[System.Serializable]
public class PieceSaveData
{
    public TrainPieceType type;
    public float rotation;
}

[System.Serializable]
public class GridPointSaveData
{
    public Vector2 position;
    public List<PieceSaveData> pieces = new List<PieceSaveData>();
    public bool open;
}

[System.Serializable]
public class TrainSetSaveData
{
    public List<GridPointSaveData> points = new List<GridPointSaveData>();

    /// <summary>
    /// Replaces the snapshot with every grid point, empty ones included, and each piece's type and
    /// rotation.
    /// </summary>
    public void Save(TrainSet trainSet)
    {
        points.Clear();

        var trainSetPoints = trainSet.points;
        for (int i = 0; i < trainSetPoints.Count; i++)
        {
            var point = trainSetPoints[i];
            GridPointSaveData newPoint = new GridPointSaveData();
            newPoint.position = point.position;
            newPoint.open = point.open;

            for (int i2 = 0; i2 < point.pieces.Count; i2++)
            {
                PieceSaveData pieceData = new PieceSaveData();
                pieceData.type = point.pieces[i2].type;
                pieceData.rotation = point.pieces[i2].rotation;

                newPoint.pieces.Add(pieceData);
            }

            points.Add(newPoint);
        }
    }
}

public class TrainSet : Resettable
{
    /// <summary>
    /// Exact number of recorded stations a run needs before the engine checks their order.
    /// </summary>
    public int requiredStationCount = 3;

    public bool interactable;
    public MeshRenderer canInteractIndicator;

    public List<GridPoint> points = new List<GridPoint>();
    public List<PiecePrefabs> prefabs = new List<PiecePrefabs>();

    public HoldableObject tape;

    public Vector2 gridSize = new Vector2();
    public float gridSpacing;
    public GridPoint pointPrefab;
    public Transform gridContainer;
    public TrainSetSaveData saveData;

    public int puzzleIndex;

    /// <summary>
    /// Loads on Awake so the scene starts with the stored layout.
    /// </summary>
    private void Awake()
    {
        Load();
    }

    public override bool Initialize()
    {
        if (!base.Initialize())
        {
            return false;
        }

        SetInteractable(true);

        return true;
    }

    [ContextMenu("Save")]
    public void Save()
    {
        saveData.Save(this);
    }

    [ContextMenu("Load")]
    public void Load()
    {
        Load(saveData);
    }

    /// <summary>
    /// Old points are destroyed and a new grid is generated before pieces are recreated at their
    /// saved cells. Pieces are children of points, so ClearGrid removes them too.
    /// </summary>
    public void Load(TrainSetSaveData data)
    {
        ClearGrid();
        GenerateGrid();

        for (int i = 0; i < data.points.Count; i++)
        {
            var point = data.points[i];

            for (int i2 = 0; i2 < point.pieces.Count; i2++)
            {
                var piece = point.pieces[i2];

                CreatePiece(point.position, piece.rotation, piece.type);
            }
        }
    }

    /// <summary>
    /// Unity destroys objects at the end of the frame, so emptying the list is what keeps GetPoint
    /// from finding old points during a rebuild.
    /// </summary>
    public void ClearGrid()
    {
        for (int i = 0; i < points.Count; i++)
        {
            Destroy(points[i].gameObject);
        }
        points.Clear();
    }

    /// <summary>
    /// Returns null and skips the piece when its type has no registered prefab.
    /// </summary>
    public TrainPiece CreatePiece(Vector2 position, float rotation, TrainPieceType type)
    {
        GridPoint point = GetPoint(position);

        GameObject prefab = GetPiecePrefab(type);
        if (prefab == null)
        {
            return null;
        }

        TrainPiece piece = Instantiate(prefab, point.transform).GetComponent<TrainPiece>();

        point.AssignPiece(piece, rotation, true);

        return piece;
    }

    /// <summary>
    /// Linear search by grid coordinate; null marks a position off the grid, which the engine
    /// treats as the end of the track.
    /// </summary>
    public GridPoint GetPoint(Vector2 position)
    {
        for (int i = 0; i < points.Count; i++)
        {
            if (points[i].position == position)
            {
                return points[i];
            }
        }

        return null;
    }

    private GameObject GetPiecePrefab(TrainPieceType type)
    {
        for (int i = 0; i < prefabs.Count; i++)
        {
            if (prefabs[i].type == type)
            {
                return prefabs[i].prefab;
            }
        }

        return null;
    }

    /// <summary>
    /// Cells get integer coordinates starting from 0. The loops compare against float sizes, so a
    /// size of 3.5 still makes 4 columns.
    /// </summary>
    public void GenerateGrid()
    {
        for (int i = 0; i < gridSize.x; i++)
        {
            for (int i2 = 0; i2 < gridSize.y; i2++)
            {
                Vector2 gridPos = new Vector3(i, i2);
                CreateGridPoint(gridPos);
            }
        }
    }

    public void CreateGridPoint(Vector2 position)
    {
        GridPoint point = Instantiate(pointPrefab, gridContainer).GetComponent<GridPoint>();

        point.transform.position = GetGridToWorldPosition(position) + Vector3.up * 0.01f;
        point.trainSet = this;
        point.position = position;
        point.UpdateClickable();

        points.Add(point);
    }

    /// <summary>
    /// Example: gridSize (3,3) with spacing 1 gives centerOffset (1,0,1), so cell (0,0) maps to
    /// (−1,0,−1), (1,1) to the container origin and (2,2) to (1,0,1), before the container's
    /// rotation and position are applied.
    /// </summary>
    public Vector3 GetGridToWorldPosition(Vector2 gridPosition)
    {
        // Centering the position on the grid
        Vector3 centerOffset = new Vector3(gridSize.x, 0, gridSize.y) / 2f * gridSpacing - new Vector3(1, 0, 1) * gridSpacing / 2f;

        Vector3 realPosition = new Vector3(gridPosition.x, 0, gridPosition.y) * gridSpacing;

        realPosition = gridContainer.transform.rotation * (realPosition - centerOffset);
        realPosition += gridContainer.transform.position;

        return realPosition;
    }

    /// <summary>
    /// The main end station pays out only while the playthrough lock flag is unset; it then sets
    /// that flag along with the completion and solved-puzzle data and saves. The secret end station
    /// pays out only while the saved secret tape index is negative. A granted tape sits kinematic
    /// and unclickable at the tape holder until the eject animation ends.
    /// </summary>
    public void GiveTape(TrainPiece piece)
    {
        HoldableObject rewardTape = null;
        if (piece.type == TrainPieceType.EndStation)
        {
            if (!SaveManager.Instance.Data.GetBool(SaveVariables.LockTrainSetForPlaythrough))
            {
                SaveManager.Instance.Data.SetVariable(SaveVariables.LockTrainSetForPlaythrough, true);
                SaveManager.Instance.Data.SetVariable(SaveVariables.CompletedTrainSet, true);
                SaveManager.Instance.Data.SetVariable(SaveVariables.LastPuzzleWasPiggy, false);

                SaveManager.Instance.Data.CurrentPuzzleSolved = true;
                SaveManager.Instance.Data.CurrentPuzzleSolvedTapeIndex = 0;
                SaveManager.Instance.Data.PreviousPuzzleSolvedTapeIndex = 1;
                SaveManager.Instance.Data.AddSolvedPuzzle(PuzzleManager.Instance.Puzzles[puzzleIndex].Name);

                SaveManager.Instance.Save(true);

                rewardTape = tape;
            }
        }
        else if (piece.type == TrainPieceType.SecretEndStation)
        {
            if (SaveManager.Instance.Data.GetInt(SaveVariables.TrainSecretTapeIndex) < 0)
            {
                rewardTape = TapeManager.Instance.GetTrainSecretTape(true);
            }
        }

        if (rewardTape != null)
        {
            rewardTape.gameObject.SetActive(true);
            rewardTape.transform.position = piece.tapeHolderTransform.position;
            rewardTape.transform.rotation = piece.tapeHolderTransform.rotation;
            rewardTape.transform.parent = piece.tapeHolderTransform;
            rewardTape.Clickable.SetClickable(false, true);
            rewardTape.HeldObjRigidbody.isKinematic = true;

            StartCoroutine(WaitForEject());

            // After the clip's length, the tape is handed back to physics, made clickable and
            // detached from the holder.
            IEnumerator<WaitForSeconds> WaitForEject()
            {
                piece.GetComponent<Animator>().Play(piece.ejectTapeClip.name);
                yield return new WaitForSeconds(piece.ejectTapeClip.length);

                rewardTape.HeldObjRigidbody.isKinematic = false;
                rewardTape.Clickable.SetClickable(true, true);
                rewardTape.transform.parent = null;
            }
        }
    }

    /// <summary>
    /// Green means the layout can be changed; the engine sets red for the length of a run.
    /// </summary>
    public void SetInteractable(bool state)
    {
        interactable = state;
        if (interactable)
        {
            canInteractIndicator.material.color = Color.green;
        }
        else
        {
            canInteractIndicator.material.color = Color.red;
        }
    }

    private void OnDrawGizmos()
    {
        for (int i = 0; i < points.Count; i++)
        {
            Gizmos.DrawWireCube(GetGridToWorldPosition(points[i].position), new Vector3(1, 0, 1) * gridSpacing);
        }
    }
}
