/*
 * Moves a handle in its local space by the cursor's frame-to-frame movement while Interact stays
 * held after a click on the linked clickable. The screen delta is inverted, optionally limited to
 * its vertical part, scaled by sensitivity and trimmed so the handle stays within maxOffset. It is
 * then applied along local y or, in Forward mode, along local z. Each moving frame feeds the drag
 * sound and a still frame stops it, while onDrag receives the step before the axis swap.
 */
using System;
using UnityEngine;

public class DraggableSlide : Resettable
{
    public float sensitivity = 1.0f;
    public float audioSensitivity = 1.0f;

    public enum DragDirection
    {
        Up,
        Forward
    }

    public DragDirection dragDirection;
    public Action<Vector3> onDrag;
    public ClickableObject clickableObject;

    public Transform handle;

    /// <summary>
    /// When false, horizontal cursor movement is dropped, so the handle moves on one axis only.
    /// </summary>
    public bool allowPerpendicularDirection;

    public bool limitOffset;
    /// <summary>
    /// Limits on the handle's local x and on its local y or z (chosen by drag direction), applied
    /// in both signs.
    /// </summary>
    public Vector2 maxOffset;

    // FMOD 
    private bool isDragging = false;
    public FMODUnity.EventReference startDragFmodEvent;
    public FMODUnity.EventReference stopDragFmodEvent;
    public bool globalParameter = false;
    public string dragParamName;
    private FMOD.Studio.EventInstance dragSfxInstance;

    private bool isHeld = false;
    private Vector3 previousMousePosition;

    public override bool Initialize()
    {
        if(!base.Initialize())
        {
            return false;
        }

        clickableObject.OnClickDownEvent += StartDragging;

        return true;
    }
    private void StartDragging(GameObject go)
    {
        isHeld = true;
        // Starting from the click position keeps movement made before the grab out of the first
        // frame's delta.
        previousMousePosition = Input.mousePosition;
    }

    private void Update()
    {
        if(isHeld)
        {
            // Pixel delta since the last frame, negated, so the handle moves opposite to the
            // cursor before sensitivity scales it.
            Vector3 mouseDelta = Input.mousePosition - previousMousePosition;
            mouseDelta *= -1.0f;

            if (!allowPerpendicularDirection)
            {
                mouseDelta.x = 0.0f;
            }

            Vector3 direction = mouseDelta = mouseDelta * sensitivity;
            Vector3 handleLocalPosition = handle.transform.localPosition;

            // Check max offset
            if (limitOffset)
            {
                // Trims the step so the handle stops at the limit on the side the step ends on.
                if (MathF.Abs(handleLocalPosition.x + direction.x) > maxOffset.x)
                {
                    // Example: x at 0.9 with a step of 0.3 and a limit of 1 gives 1.2 and an
                    // excess of 0.2, so the step becomes 0.1 and x ends at 1.0. From -0.9 with a
                    // step of -0.3 the excess is added, and x ends at -1.0.
                    float excess = MathF.Abs(MathF.Abs(handleLocalPosition.x + direction.x) - maxOffset.x);

                    if (handleLocalPosition.x + direction.x < 0)
                    {
                        direction.x += excess;
                    }
                    else
                    {
                        direction.x -= excess;
                    }
                }

                float handlePerpendicularAxis = dragDirection == DragDirection.Up ? handleLocalPosition.y : handleLocalPosition.z;

                if (MathF.Abs(handlePerpendicularAxis + direction.y) > maxOffset.y)
                {
                    float excess = MathF.Abs(MathF.Abs(handlePerpendicularAxis + direction.y) - maxOffset.y);

                    if (handlePerpendicularAxis + direction.y < 0)
                    {
                        direction.y += excess;
                    }
                    else
                    {
                        direction.y -= excess;
                    }
                }
            }

            Vector3 translation = direction;

            // In Forward mode, vertical cursor movement drives local z instead of y.
            if (dragDirection == DragDirection.Forward)
            {
                translation.z = translation.y;
                translation.y = 0;
            }

            handle.transform.localPosition += translation;

            previousMousePosition = Input.mousePosition;

            float moveDelta = translation.magnitude;

            if (moveDelta <= 0.0f)
            {
                StopDrag();
            }
            else
            {
                // This value is not kept within 0..1; it grows with the step length.
                StartDrag(moveDelta * audioSensitivity);
            }

            onDrag?.Invoke(direction);
        }

        // Runs every frame, held or not, so the hold ends as soon as Interact is released.
        if(!Singleton<PlayerInputController>.Instance.RewiredPlayer.GetButton((int)PlayerAction.Interact))
        {
            isHeld = false;
            StopDrag();
        }
    }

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

    private void StopDrag()
    {
        if (isDragging)
        {
            isDragging = false;
            AudioManager.StopSFX(startDragFmodEvent);

            if (!stopDragFmodEvent.IsNull)
            {
                AudioManager.PlaySFX(stopDragFmodEvent, null, transform);
            }
        }
    }
}
