/*
 * Lets the player drag a piece along its current emblem path with the cursor and drop it into a
 * slot. A click records the offset to the cursor and marks the piece selected. Each unpaused
 * frame, Update moves it a capped step toward the cursor, and releasing the Interact button calls
 * ReleaseClick. Each step snaps onto the path, pushes away from other pieces in the path's slots
 * and may switch to a connected path at a crossing. Drag sounds start on the first moving frame
 * and stop on a still frame or on release.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DraggableEmblemPiece : ClickableObject
{
    /// <summary>
    /// Radius used both for overlap with other pieces and for slot capture.
    /// </summary>
    public float pieceSize = 0.2f;
    /// <summary>
    /// Units per second; each frame's step is capped at this value times Time.deltaTime.
    /// </summary>
    public float maxMoveDistance = 0.1f;
    /// <summary>
    /// Widens the move range when looking for crossings, so a crossing just beyond the step still
    /// counts.
    /// </summary>
    public float intersectionPadding = 0.1f;

    public Color pieceColor;

    public float cameraDistancePlane = 2.0f;

    [HideInInspector]
    public DraggableEmblemSlot currentSlot;
    [HideInInspector]
    public DraggableEmblemPath currentPath;

    private Vector3 cursorOffset;

    [HideInInspector]
    public bool isSelected = false;

    // FMOD 
    private bool isDragging = false;
    public FMODUnity.EventReference startDragFmodEvent;
    public FMODUnity.EventReference stopDragFmodEvent;
    public bool globalParameter = false;
    public string dragParamName;
    private FMOD.Studio.EventInstance dragSfxInstance;

    /// <summary>
    /// Raised at the end of every release, after the piece has snapped into its slot.
    /// </summary>
    public Action<DraggableEmblemPiece> onRelease;

    public override void Initialize()
    {
        base.Initialize();

        OnClickDownEvent += StartClick;
    }

    private void Update()
    {
        if (isSelected)
        {
            if (!Singleton<MenuManager>.Instance.GameIsPaused)
            {
                Vector3 mousePosition = GetMousePosition();

                MoveTowardsPosition(mousePosition + cursorOffset);

                if (!Singleton<PlayerInputController>.Instance.RewiredPlayer.GetButton((int)PlayerAction.Interact))
                {
                    ReleaseClick();
                }
            }
        }
    }

    public void MoveTowardsPosition(Vector3 targetPosition)
    {
        // Calculate full direction of movement
        Vector3 direction = targetPosition - transform.position;
        direction = Vector3.ClampMagnitude(direction, maxMoveDistance * Time.deltaTime);

        // Calculate next position based on max move distance
        Vector3 initialPosition = transform.position;
        Vector3 projectedPosition = currentPath.GetClosestPoint(initialPosition + direction);
        projectedPosition = AdjustForCollisions(initialPosition, projectedPosition);

        // Check for path intersections between current and projected position
        var intersection = currentPath.GetIntersection(initialPosition, projectedPosition, intersectionPadding);
        
        // If there is a valid intersection, check if we are closer to it and set path if thats the case
        if(intersection != null)
        {
            // The candidate point on the other path is taken from the raw step target. It wins
            // only if it lies closer to the cursor target than the position on the current path.
            Vector3 closestPointOnOtherPath = intersection.path.GetClosestPoint(initialPosition + direction);

            float projectedTargetDeltaDist = (targetPosition - projectedPosition).magnitude;
            float intersectionTargetDeltaDist = (targetPosition - closestPointOnOtherPath).magnitude;

            // Check if target position is closer on the intersection path, if so use and overwrite the current path
            if (intersectionTargetDeltaDist < projectedTargetDeltaDist)
            {
                projectedPosition = closestPointOnOtherPath;

                SetPath(intersection.path);
            }
        }

        float moveDelta = Vector3.Distance(transform.position, projectedPosition);

        // Apply movement
        transform.position = projectedPosition;

        // A frame with no movement stops the drag sound, so holding still silences it.
        if (moveDelta <= 0.0f)
        {
            StopDrag();
        }
        else
        {
            // 0 to 1 of the most the piece may move this frame.
            StartDrag(moveDelta / (maxMoveDistance * Time.deltaTime));
        }
    }

    /// <summary>
    /// The first call starts the drag sound and keeps its instance; each call then feeds the value
    /// to the named parameter, either globally or on that instance. With maxMoveDistance 0.1 and a
    /// frame time of 0.02 the cap is 0.002, so a 0.001 move passes 0.5.
    /// </summary>
    private void StartDrag(float normalizedDrag)
    {
        if (!isDragging)
        {
            isDragging = true;
            dragSfxInstance = AudioManager.PlaySFX(startDragFmodEvent, null, transform);
        }

        if (!string.IsNullOrEmpty(dragParamName))
        {
            if (globalParameter)
            {
                AudioManager.SetGlobalParamater(dragParamName, normalizedDrag);
            }
            else
            {
                dragSfxInstance.setParameterByName(dragParamName, normalizedDrag);
            }
        }
    }

    /// <summary>
    /// Only when a drag is running, stops the sound by its start event and plays the stop event
    /// once.
    /// </summary>
    private void StopDrag()
    {
        if (isDragging)
        {
            isDragging = false;
            AudioManager.StopSFX(startDragFmodEvent);

            if(!stopDragFmodEvent.IsNull)
            {
                AudioManager.PlaySFX(stopDragFmodEvent, null, transform);
            }
        }
    }

    /// <summary>
    /// Only pieces held in the current path's slots are tested. Each overlap places the result
    /// exactly sumRadius from that piece, along the line from it to nextPosition. With several
    /// overlaps, the last one in slot order wins.
    /// </summary>
    private Vector3 AdjustForCollisions(Vector3 currentPosition, Vector3 nextPosition)
    {
        Vector3 adjustedPosition = nextPosition;

        for (int i = 0; i < currentPath.slots.Count; i++)
        {
            if(currentPath.slots[i].piece != null)
            {
                if (currentPath.slots[i].piece != this)
                {
                    DraggableEmblemPiece otherPiece = currentPath.slots[i].piece;

                    float distFromOtherPiece = (otherPiece.transform.position - nextPosition).magnitude;
                    float sumRadius = otherPiece.pieceSize + pieceSize;

                    if (distFromOtherPiece < sumRadius)
                    {
                        Vector3 normal = (nextPosition - otherPiece.transform.position).normalized;
                        adjustedPosition = otherPiece.transform.position + normal * sumRadius;
                    }
                }
            }
        }

        return adjustedPosition;
    }

    public void SetSlot(DraggableEmblemSlot slot)
    {
        this.currentSlot = slot;
    }

    public void SetPath(DraggableEmblemPath path)
    {
        currentPath = path;
    }

    /// <summary>
    /// The stored offset keeps the grab point under the cursor instead of jumping the piece's
    /// centre to it.
    /// </summary>
    public void StartClick(GameObject go)
    {
        Vector3 mousePosition = GetMousePosition();
        cursorOffset =  transform.position - mousePosition;

        isSelected = true;
    }

    /// <summary>
    /// Needs currentSlot set. Picks the nearest empty slot on the current path whose distance along
    /// the path from the piece is within slotSize plus pieceSize. The piece's own slot is not
    /// empty, so with no candidate the piece stays in currentSlot.
    /// </summary>
    public void ReleaseClick()
    {
        DraggableEmblemSlot closestEmptySlot = currentSlot;
        float closestDist = float.PositiveInfinity;

        // Check for empty slots
        for (int i = 0; i < currentPath.slots.Count; i++)
        {
            if(currentPath.slots[i].piece == null)
            {
                float pieceDist = currentPath.GetDistanceAlongPath(transform.position);
                float slotDist = currentPath.GetDistanceAlongPath(currentPath.slots[i].transform.position);

                float dist = Mathf.Abs(slotDist - pieceDist);

                if (dist <= currentPath.slots[i].slotSize + pieceSize)
                {
                    if (dist < closestDist)
                    {
                        closestEmptySlot = currentPath.slots[i];
                        closestDist = dist;
                    }
                }
            }
        }

        if(closestEmptySlot != currentSlot)
        {
            // Clears the old slot before claiming the new one, so only one slot holds the piece.
            currentSlot.SetPiece(null);

            SetSlot(closestEmptySlot);
            closestEmptySlot.SetPiece(this);
        }

        // The path comes from the slot, so a piece dragged onto another path without taking a slot
        // there returns to its old slot's path.
        SetPath(currentSlot.path);

        transform.position = currentSlot.transform.position;
        isSelected = false;

        StopDrag();

        onRelease?.Invoke(this);
    }

    /// <summary>
    /// The screen cursor position placed cameraDistancePlane units in front of the main camera.
    /// </summary>
    private Vector3 GetMousePosition()
    {
        Vector3 mousePosition = Input.mousePosition;
        mousePosition.z = cameraDistancePlane;
        mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);

        return mousePosition;
    }

    private void OnDrawGizmos()
    {
        if (isSelected)
        {
            // Draws the current path's crossings while the piece is being dragged.
            List<DraggableEmblemPath.IntersectionInfo> intersections = currentPath.GetIntersections();

            for (int i = 0; i < intersections.Count; i++)
            {
                Gizmos.DrawWireSphere(intersections[i].position, 0.1f);
            }
        }

        Gizmos.color = pieceColor;
        Gizmos.DrawWireSphere(transform.position, pieceSize);

        Gizmos.color = Color.white;
    }
}
