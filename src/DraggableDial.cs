/*
 * Turns a held mouse drag into rotation of a handle and a value-change event. Pressing the
 * ClickableObject, hooked up in Initialize, records the mouse position. Each Update while held
 * measures the offset from that point along one screen axis and normalizes it by the smaller
 * screen side. It then scales it by sensitivity, trims the dead zone and caps it, optionally
 * clamps running totals to minMaxLimit, rotates the handle and reports the delta through
 * onDialChanged. Releasing the Interact button ends the hold. StartDrag and StopDrag share
 * isDragging, so the drag sound starts once per drag and the stop sound plays when it ends.
 */
using FMODUnity;
using System;
using UnityEngine;

public class DraggableDial : Resettable {
    public enum DragDirection { Horizontal, Vertical }
    public DragDirection dragDirection = DragDirection.Horizontal;
    public RotationAxis rotationAxis = RotationAxis.X;
    public ClickableObject clickableObject; // Reference to the clickable object on this dial

    public Transform handle; // The transform to rotate

    public bool limitRotation = false;
    /// <summary>
    /// Only takes effect together with limitRotation; it then also clamps currentValue to
    /// minMaxLimit.
    /// </summary>
    public bool limitValue = false;
    /// <summary>
    /// A motor dial sets the handle from the absolute offset each frame instead of accumulating,
    /// and snaps it back to identity on release.
    /// </summary>
    public bool motorDial = false;
    public bool reverseDirection = false;
    public float sensitivity = 1f;
    /// <summary>
    /// deadZone and maxDragZone are fractions of the smaller screen side, scaled by sensitivity
    /// before use.
    /// </summary>
    public float deadZone = 0.05f;
    public float maxDragZone = 0.25f;
    public Vector2 minMaxLimit;
    private bool isDragging = false;
    public EventReference startDragFmodEvent;
    public EventReference stopDragFmodEvent;
    public bool globalParameter = false;
    public string dragParamName;
    private FMOD.Studio.EventInstance dragSfxInstance;

    /// <summary>
    /// Running sum of applied deltas; it only accumulates while limitRotation is true.
    /// </summary>
    [HideInInspector] public float currentValue;
    [HideInInspector] public float currentRotationValue;
    [HideInInspector] public bool isHeld;

    public override bool Initialize() {
        if (!base.Initialize()) {
            return false;
        }

        clickableObject.OnClickDownEvent += StartDragging;
        return true;
    }

    public Action<float> onDialChanged;

    private Vector3 startDragMousePosition;
    void StartDragging(GameObject go) {
        isHeld = true;
        // Store starting mouse position for relative drag
        startDragMousePosition = Input.mousePosition;
    }

    void Update() {
        if (isHeld) {

            // The offset is taken from the press point rather than the last frame, so holding the
            // mouse still beyond the dead zone keeps turning the handle every frame.
            Vector3 mouseDeltaFromStart = Input.mousePosition - startDragMousePosition;
            float mouseDeltaPos = dragDirection == DragDirection.Horizontal ? mouseDeltaFromStart.x : mouseDeltaFromStart.y;
            float size = Mathf.Min(Screen.width, Screen.height);
            // Example: on a 1920x1080 screen size is 1080, so moving 108 pixels gives 0.1.
            mouseDeltaPos /= size;
            float delta = mouseDeltaPos;
            delta *= sensitivity; // Apply sensitivity to the delta movement
            if (reverseDirection) {
                delta *= -1;
            }
            float actualDelta = delta; // Store the raw delta before deadzone or clamping

            // Apply deadzone
            if (Mathf.Abs(delta) > deadZone * sensitivity) { // Check against scaled deadzone
                // Shifting by the dead zone makes output start at zero at its edge: with
                // sensitivity 1 and deadZone 0.05, an offset of 0.1 gives 0.05.
                if (delta > 0) {
                    delta -= deadZone * sensitivity; // Subtract scaled deadzone
                } else {
                    delta += deadZone * sensitivity; // Add scaled deadzone
                }

                // Clamp applied delta if it exceeds maxDragZone (already scaled by sensitivity)
                if (maxDragZone > 0 && Mathf.Abs(delta) > maxDragZone * sensitivity) {
                    // Example with sensitivity 1 and maxDragZone 0.25: an offset of 0.4 becomes
                    // 0.35 after the dead zone, then 0.25; a maxDragZone of 0 or less disables the
                    // cap.
                    delta = delta < 0 ? -maxDragZone * sensitivity : maxDragZone * sensitivity;
                }
                actualDelta = delta; // Store the clamped/deadzoned delta

                // Apply clamping if enabled
                if (limitRotation) {
                    // Keep track of potential value BEFORE rotation
                    currentValue += delta;
                    // Here actualDelta still equals delta, so both totals grow alike; they diverge
                    // only through the motor override or clamping.
                    currentRotationValue += actualDelta;

                    if (motorDial) {
                        // The motor override uses the raw scaled offset, with no dead zone or cap.
                        currentRotationValue = mouseDeltaPos * sensitivity;
                    }

                    if (currentRotationValue < minMaxLimit.x) {
                        // Example with minMaxLimit (-1, 1): a total of -1.3 gives clampAmount 0.3,
                        // restoring -1 and cutting this frame's rotation by 0.3 so the handle
                        // stops at the limit.
                        float clampAmount = Mathf.Abs(currentRotationValue - minMaxLimit.x);
                        currentRotationValue += clampAmount;
                        actualDelta += clampAmount;
                        if (limitValue) {
                            // clampAmount is recomputed for currentValue, so the reported delta
                            // stops the value exactly at the limit.
                            clampAmount = Mathf.Abs(currentValue - minMaxLimit.x);
                            currentValue = minMaxLimit.x;
                            delta += clampAmount;
                        }

                    } else if (currentRotationValue > minMaxLimit.y) {
                        float clampAmount = Mathf.Abs(currentRotationValue - minMaxLimit.y);
                        currentRotationValue -= clampAmount;
                        actualDelta -= clampAmount;
                        if (limitValue) {
                            clampAmount = Mathf.Abs(currentValue - minMaxLimit.y);
                            currentValue = minMaxLimit.y;
                            delta -= clampAmount;
                        }
                    }
                }

                // Apply rotation
                Vector3 axis = Vector3.up; // Default to Y
                if (rotationAxis == RotationAxis.X) axis = Vector3.right;
                else if (rotationAxis == RotationAxis.Z) axis = Vector3.forward;

                if (motorDial) {
                    handle.localRotation = Quaternion.identity;
                    // Rotate takes degrees; the motor path starts from identity and applies
                    // sensitivity a second time.
                    handle.Rotate(axis, actualDelta * sensitivity, Space.Self);
                } else {
                    handle.Rotate(axis, actualDelta, Space.Self);
                }

                // delta can only reach zero here through the limitValue clamp, so the drag sound
                // stops while pushing against a limit.
                if (System.MathF.Abs(delta) <= 0) {
                    StopDrag();

                } else {
                    // Reaches 1 when the delta sits at the maxDragZone cap; with no cap any turn is 1.
                    StartDrag(maxDragZone > 0 ? Mathf.Abs(delta) / (maxDragZone * sensitivity) : 1f);
                }

                // Listeners get the dead-zoned, capped and limit-adjusted delta, including zero at
                // a limit.
                onDialChanged?.Invoke(delta);
            } else {
                // Inside the dead zone there is no rotation, no event, and the drag sound stops.
                StopDrag();
            }

            // Release is detected by polling the Interact button rather than through the
            // ClickableObject; this frame's rotation has already been applied.
            if (!Singleton<PlayerInputController>.Instance.RewiredPlayer.GetButton((int)PlayerAction.Interact))
            {
                isHeld = false;
                if(motorDial) {
                    handle.localRotation = Quaternion.identity;
                    }

            }
        } else {
            StopDrag();
        }
    }

    /// <summary>
    /// Plays the start sound only on the first call of a drag; later calls just update the drag
    /// parameter.
    /// </summary>
    void StartDrag(float normalizedDrag) {
        if (!isDragging) {
            isDragging = true;
            dragSfxInstance = AudioManager.PlaySFX(startDragFmodEvent, null, transform);
        }
        if (!string.IsNullOrEmpty(dragParamName)) {
            if (globalParameter) {
                AudioManager.SetGlobalParamater(dragParamName, normalizedDrag);
            } else {
                // The local parameter goes to the instance stored when the drag sound started.
                dragSfxInstance.setParameterByName(dragParamName, normalizedDrag);
            }
        }
    }

    void StopDrag() {
        if (isDragging)
        {
            isDragging = false;
            // Stops the sound by its start event reference rather than through the stored
            // instance.
            AudioManager.StopSFX(startDragFmodEvent);
            if (!stopDragFmodEvent.IsNull)
            {
                AudioManager.PlaySFX(stopDragFmodEvent, null, transform);
            }
        }
    }
}
