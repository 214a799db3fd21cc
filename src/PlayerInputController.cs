/*
 * Drives the first-person player each frame: look, walking with sprint, slow and crouch, mouse-ray
 * interaction with clickable objects, and carrying and dropping one held object. Update does
 * nothing while the menu reports a pause. Otherwise it runs an optional ending-look mode, then
 * either look plus movement or a gravity-only settle, then interaction, each behind its own enable
 * flag. Look input passes through GetLookInput, which depends on the action bindings cached by
 * UpdateLookInputs in Awake. Pick-up and drop share the HeldObject property and raise
 * OnHeldItemChanged, and input listeners can hook the onMouse actions.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Rewired;
using UnityEngine.Playables;

public class PlayerInputController : Singleton<PlayerInputController>
{
	#region Events / Delegates

	public delegate void OnHeldItemChangedEventHandler(HoldableObject heldItem);

	public event OnHeldItemChangedEventHandler OnHeldItemChanged;

	public delegate void OnInteractableChangedEventHanlder(InteractableObject interactable);

	public event OnInteractableChangedEventHanlder OnInteractableChanged;
	#endregion

	#region Player Controller Vars
	public float MoveSpeed = 15.0f;
    public float SlowMoveSpeed = 5.0f;
    public float SprintSpeedMultiplier = 1.75f;
    /// <summary>
    /// The base reach of the interaction ray. It is lengthened when the player looks downward,
    /// scaled by the multiplier on the next line (see UpdateInteract).
    /// </summary>
    public float MouseInteractDist = 4.5f;
    public float ExtendedMouseInteractDistMultiplier = 1.25f;
    public float CrouchSpeed = 3.0f;
    public float DropForce = 3f;

    public bool SlowMovement;

    public bool CanHoldObjects = true;
    public bool CanDropObjects = true;

	public Transform CameraTransform;
    public Transform CameraCrouchTransform;

    bool _movementEnabled = true;
	public bool movementEnabled
	{
		get { return _movementEnabled; }
		private set { _movementEnabled = value; }
	}

	bool _interactEnabled = true;
	public bool interactEnabled
	{
		get { return _interactEnabled; }
		private set { _interactEnabled = value; }
    }

    bool _cameraEnabled = true;
    public bool cameraEnabled
    {
        get { return _cameraEnabled; }
        private set { _cameraEnabled = value; }
    }

    #endregion
    #region Player Controller UI
    public Image CrosshairImage;
    #endregion
    #region Layer Masks
    public LayerMask ClickableLayerMask;
    [Header("Held Item Vars")]
    public Transform HeldObjectHoldTransform;
    public Transform HeldObjectDropTransform;
    public LayerMask ItemThrowCheckLayerMask; 
    #endregion
    #region Mouse Vars
    private GameObject ObjectUnderCursor;

	public bool InvertLook;
	#endregion

	private CharacterController charController;
	private CharacterController characterController;

	/// <summary>
	/// The limit in degrees, both ways, for pitch and yaw offsets in the ending look mode only.
	/// </summary>
	public float EndCamClamp = 45f;

	/// <summary>
	/// The camera pitch in degrees, shared by UpdateLookPos, EndingUpdateLookPos and ToggleCamera.
	/// Normal look clamps it to ±90.
	/// </summary>
	[HideInInspector]
	public float xRotation;

	/// <summary>
	/// The crouch blend, kept between 0 and 1 by UpdateMovement.
	/// </summary>
	private float crouchLerp;
	private Camera mainCam;
	/// <summary>
	/// A Time.time deadline shared by the Use and Interact presses, so neither can fire again
	/// within 0.1 s of either one.
	/// </summary>
	private float lastClickedTime;

    public float mouseSpeedDampner = 10f; //this is for dampening mouse movement

    /// <summary>
    /// The crosshair state requested by ToggleMovement. It is stored apart from the image so
    /// trailer mode can override it without losing it.
    /// </summary>
    private bool crosshairVisible;

    /// <summary>
    /// Trailer mode always hides the crosshair. Otherwise the last value set by ToggleMovement is
    /// shown.
    /// </summary>
    public void UpdateCrosshairVisibility()
    {
        bool visible = false;

        if (BuildManager.trailerMode)
            visible = false;
        else
            visible = crosshairVisible;

        CrosshairImage.enabled = visible;
    }

    private void Awake()
	{
		// Stops setup when InstanceAlreadyExists reports true, before any component lookups.
		if (InstanceAlreadyExists()) return;

		charController = GetComponent<CharacterController>();
		characterController = GetComponent<CharacterController>();

		mainCam = GetComponentInChildren<Camera>();
		// RewiredPlayer must be assigned before UpdateLookInputs, which reads its controller maps.
		RewiredPlayer = ReInput.players.GetPlayer(0);

        UpdateLookInputs();

        // The player starts with movement and crosshair off until something calls
        // ToggleMovement(true).
        ToggleMovement(false);
	}

	private void Start()
	{
		// Runs in Start rather than Awake so MenuManager.Instance can be set up first.
		MenuManager.Instance.Event_OnPause += Event_OnPause;
	}

    public void ToggleSlowMovement(bool enabled)
    {
        SlowMovement = enabled;
    }

    /// <summary>
    /// Enabling also hides the cursor. Disabling leaves cursor visibility unchanged.
    /// </summary>
    public void ToggleMovement(bool enabled)
	{
        crosshairVisible = enabled;
        movementEnabled = enabled;
        UpdateCrosshairVisibility();

        if(enabled)
			CursorManager.Instance.SetCursorVisible(false);
	}

	public void ToggleInteract(bool enabled)
	{
		interactEnabled = enabled;
	}

	private void Event_OnPause()
	{
		// Forgetting the hovered object makes the next ray hit count as a new object, so the
		// cursor enter and exit callbacks fire again after a pause.
		ObjectUnderCursor = null;
	}

	public bool endingLookEnabled = false;
	private float yRot = 0;
	/// <summary>
	/// Ending look runs in addition to normal look when both flags are on. Look comes before
	/// movement, so the crouch camera height is applied after the camera's x and z are reset.
	/// </summary>
	private void Update()
	{
		if (MenuManager.Instance.GameIsPaused == false)
		{
			if (endingLookEnabled)
			{
				EndingUpdateLookPos();
			}

			if (_movementEnabled)
			{
				UpdateLookPos();
				UpdateMovement();
			}
			else if (characterController.enabled)
			{
				// SimpleMove applies gravity on its own, so a frozen player still settles onto the
				// ground.
				characterController.SimpleMove(Vector3.zero);
			}

			if (_interactEnabled)
			{
				UpdateInteract();
			}
		}
	}

    public HoldableObject HeldObject { get; private set; }
    public Player RewiredPlayer { get; private set; }
    public InteractableObject CurrentInteractable { get; private set; }

    /// <summary>
    /// The Interact press and release handlers receive the clickable under the cursor, or null when
    /// there is none. The onMouse2 handlers receive HeldObject, which may also be null.
    /// </summary>
    public Action<ClickableObject> onMouse1Down;
    public Action<ClickableObject> onMouse1Up;

    public Action<HoldableObject> onMouse2Down;
    public Action<HoldableObject> onMouse2Up;

	/// <summary>
	/// The clickable currently sent CursorEnter. It gets CursorExit when the hover moves away.
	/// </summary>
	ClickableObject cursorOverClickable;

	/// <summary>
	/// Casts from the mouse position each frame. It updates hover callbacks only when the hit
	/// object changes, then handles Use, Interact press and Interact release. It reuses the same
	/// hit for all three.
	/// </summary>
	private void UpdateInteract()
	{
		Ray ray = PlayerCamera.Instance.Cam.ScreenPointToRay(Input.mousePosition);

        float maxInteractDist = MouseInteractDist;

        float yDiff = ray.direction.normalized.y;

        if (yDiff < 0)
        {
            // The reach grows with the square of the downward look. Worked example: direction y =
            // -0.5 gives (5)^2 = 25, and 4.5 + 4.5 × 0.25 × 1.25 = 5.906. Looking straight down (y
            // = -1) gives 10.125.
            yDiff = Mathf.Pow(-yDiff * 10f, 2f);
            maxInteractDist += maxInteractDist * (yDiff / 100f) * ExtendedMouseInteractDistMultiplier;
        }

        // The result is ignored: on a miss, hit keeps its default and hit.collider stays null.
        Physics.Raycast(ray, out RaycastHit hit, maxInteractDist, ClickableLayerMask);

        ClickableObject checkCanClickScript = null;
		if (hit.collider != null)
		{
			checkCanClickScript = hit.collider.GetComponent<ClickableObject>();
			// A clickable that refuses clicks is treated the same as no hit for hover purposes.
			if (checkCanClickScript && !checkCanClickScript.CanClick) { checkCanClickScript = null; }
		}

		if (checkCanClickScript != null)
		{
			// Enter and exit fire only when the hit object changes, not on every frame while
			// hovering.
			if (ObjectUnderCursor != hit.collider.gameObject)
			{
				ClickableObject prevCursorOverClickable = cursorOverClickable;
				cursorOverClickable = hit.collider.gameObject.GetComponent<ClickableObject>();
				if (cursorOverClickable != null)
				{
					if (prevCursorOverClickable != null)
						prevCursorOverClickable.CursorExit();
					cursorOverClickable.CursorEnter();
				}
				else if (prevCursorOverClickable != null)
				{
					prevCursorOverClickable.CursorExit();
				}
			}
			ObjectUnderCursor = hit.collider.gameObject;
		}
		else
		{
			// This branch runs when nothing clickable is hit, including when the hit collider has
			// no ClickableObject component.
			if (ObjectUnderCursor != null)
			{
				ObjectUnderCursor = null;
				if (cursorOverClickable != null)
				{
					cursorOverClickable.CursorExit();
					cursorOverClickable = null;
				}
			}
		}

        // Use triggers on release of the Use action or the right mouse button. HeldObject.Use runs
        // only when something is held, but onMouse2Down is raised either way.
        if (RewiredPlayer.GetButtonUp(RewiredConsts.Action.Use) || Input.GetMouseButtonUp(1))
		{

			if (Time.time > lastClickedTime)
			{
				lastClickedTime = Time.time + 0.1f;
                if (HeldObject != null)
                    HeldObject.Use();

                onMouse2Down?.Invoke(HeldObject);
            }
		}

        if (RewiredPlayer.GetButtonDown(RewiredConsts.Action.Interact) && Time.time > lastClickedTime) //Check mouse1 for mouse click
        {
            // Records that this controller accepted the press, so the matching release below is
            // handled only after a press that passed the 0.1 s gate.
            mouseIsDown = true;
            lastClickedTime = Time.time + 0.1f;
			ClickableObject clickScript = null;
			if (hit.collider != null)
			{
				clickScript = hit.collider.GetComponent<ClickableObject>();
				if (clickScript != null && clickScript.CanClick)
				{
					clickScript.MouseDownInput();
				}
			}

            onMouse1Down?.Invoke(clickScript);
		}

		// Releasing over a clickable sends MouseUpInput instead of dropping. Releasing over a
		// surface that is not clickable, or over nothing, drops the item unless holdRelease is set.
		if (RewiredPlayer.GetButtonUp(RewiredConsts.Action.Interact) && mouseIsDown)
		{
			mouseIsDown = false;
			ClickableObject clickScript = null;
			if (hit.collider != null)
			{
				clickScript = hit.collider.GetComponent<ClickableObject>();
				if (clickScript != null && clickScript.CanClick)
				{
					clickScript.MouseUpInput();
				}
				else if (HeldObject != null && CanDropObjects && HeldObject.canDrop && !HeldObject.holdRelease && movementEnabled)
				{
                    DropHeldObject(true);
				}
			}
			else if (HeldObject != null && CanDropObjects && HeldObject.canDrop && !HeldObject.holdRelease && movementEnabled)
			{
                DropHeldObject(true);
			}

            onMouse1Up?.Invoke(clickScript);
		}

        // This runs after the drop check in the same frame, so holdRelease makes the held item
        // survive exactly one Interact release, and the next release can drop it.
        if(RewiredPlayer.GetButtonUp(RewiredConsts.Action.Interact) && HeldObject != null && HeldObject.holdRelease)
        {
            HeldObject.holdRelease = false;
        }
	}

	/// <summary>
	/// Set on an accepted Interact press and cleared on its release.
	/// </summary>
	bool mouseIsDown = false;

	/// <summary>
	/// Moves on the horizontal plane relative to the body facing, then blends the camera height
	/// toward the crouch point.
	/// </summary>
	private void UpdateMovement()
    {
        float horizontal = Mathf.Clamp(RewiredPlayer.GetAxis(RewiredConsts.Action.Horizontal_Movement), -1f, 1f);
        float vertical = Mathf.Clamp(RewiredPlayer.GetAxis(RewiredConsts.Action.Vertical_Movement), -1f, 1f);

		// Clamping the combined vector keeps diagonal input at the same speed as straight input
		// (length 1 rather than about 1.41).
		Vector3 moveVector = Vector3.ClampMagnitude(transform.right * horizontal + transform.forward * vertical, 1f);
        var moveSpeed = MoveSpeed;

		if (RewiredPlayer.GetButton(RewiredConsts.Action.Sprint))
			moveSpeed *= SprintSpeedMultiplier;

        // SlowMoveSpeed replaces the speed rather than scaling it, so sprinting has no effect
        // while SlowMovement is on. Example: 15 × 1.75 = 26.25 when sprinting, but 5 when slow.
        if (SlowMovement)
            moveSpeed = SlowMoveSpeed;
        

		// Gravity is used as a constant downward velocity each frame; it does not accumulate. The
		// vertical component is never scaled by speed.
		var v = new Vector3((moveVector * moveSpeed).x, Physics.gravity.y, (moveVector * moveSpeed).z);
		characterController.Move(v * Time.deltaTime);

        // At CrouchSpeed 3 a full crouch or stand takes about 1/3 s. Without a crouch transform
        // the value just drains back to 0.
        if (RewiredPlayer.GetButton(RewiredConsts.Action.Crouch) && CameraCrouchTransform != null)
            crouchLerp += Time.deltaTime * CrouchSpeed;
        else
            crouchLerp -= Time.deltaTime * CrouchSpeed;

        crouchLerp = Mathf.Clamp01(crouchLerp);

        // crouchLerp goes from 0 (standing) to 1 (crouched); with no CameraCrouchTransform the
        // camera stays at standing height.
        var y = CameraCrouchTransform != null ? Vector3.Lerp(CameraTransform.position, CameraCrouchTransform.position, crouchLerp).y : CameraTransform.position.y;

        // Only the camera's world y changes. Its x and z are left for UpdateLookPos.
        mainCam.transform.position = new Vector3(mainCam.transform.position.x, y, mainCam.transform.position.z);
	}

	bool initalizedEndingLookRot = false;
	Vector3 startRot;
	/// <summary>
	/// Lets the player look around within ±EndCamClamp of the camera rotation captured on the first
	/// call. The offsets are added to that starting pitch and yaw.
	/// </summary>
	private void EndingUpdateLookPos()
	{
		// The one-time capture resets pitch to 0 so offsets start from the captured angles.
		// Nothing in the shown code resets the flag.
		if (!initalizedEndingLookRot)
		{
			startRot = mainCam.transform.localEulerAngles;
			xRotation = 0f;
			initalizedEndingLookRot = true;
		}
		
		GetLookInput(out float xMoveAxis, out float yMoveAxis);
        
        xRotation -= yMoveAxis;
        xRotation = Mathf.Clamp(xRotation, -EndCamClamp, EndCamClamp);

        yRot -= xMoveAxis;
        yRot = Mathf.Clamp(yRot, -EndCamClamp, EndCamClamp);

        mainCam.transform.localRotation = Quaternion.Euler(startRot.x + xRotation, startRot.y - yRot, startRot.z);
        // The body turns by the horizontal input as well, without the clamp applied to yRot.
        transform.Rotate(Vector3.up * xMoveAxis);

	}

    /// <summary>
    /// The look actions' bindings are cached so GetLookInput can tell whether each direction comes
    /// from the mouse without searching the maps every frame.
    /// </summary>
    ActionElementMap leftActionMap,rightActionMap,upActionMap,downActionMap;
    //Goofy, but works to avoid updating this every frame
    public void UpdateLookInputs()
    {
        //Check keyboard mouse
        ControllerMap mouseMap = RewiredPlayer.controllers.maps.GetMap(ControllerType.Mouse, 0, "Default", "Default");

        // Searches the mouse map first and then the keyboard map. A look action bound in both ends
        // up with the keyboard binding, because the second loop overwrites the first.
        for (int i = 0; i < mouseMap.AllMaps.Count; i++)
        {
            if (mouseMap.AllMaps[i].actionDescriptiveName == "Look Right") rightActionMap = mouseMap.AllMaps[i];
            if (mouseMap.AllMaps[i].actionDescriptiveName == "Look Left") leftActionMap = mouseMap.AllMaps[i];
            if (mouseMap.AllMaps[i].actionDescriptiveName == "Look Up") upActionMap = mouseMap.AllMaps[i];
            if (mouseMap.AllMaps[i].actionDescriptiveName == "Look Down") downActionMap = mouseMap.AllMaps[i];
        }

        ControllerMap keyboardMap = RewiredPlayer.controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default");

        for (int i = 0; i < keyboardMap.AllMaps.Count; i++)
        {
            if (keyboardMap.AllMaps[i].actionDescriptiveName == "Look Right") rightActionMap = keyboardMap.AllMaps[i];
            if (keyboardMap.AllMaps[i].actionDescriptiveName == "Look Left") leftActionMap = keyboardMap.AllMaps[i];
            if (keyboardMap.AllMaps[i].actionDescriptiveName == "Look Up") upActionMap = keyboardMap.AllMaps[i];
            if (keyboardMap.AllMaps[i].actionDescriptiveName == "Look Down") downActionMap = keyboardMap.AllMaps[i];
        }
    }

	/// <summary>
	/// Reads raw look axes and scales each direction by mouse sensitivity. It divides by
	/// mouseSpeedDampner when that direction's cached binding is a mouse element. Example:
	/// sensitivity 5 and dampner 10 give ×0.5 for mouse and ×5 otherwise.
	/// </summary>
	private void GetLookInput(out float xLook, out float yLook)
    {
		xLook = RewiredPlayer.GetAxis(RewiredConsts.Action.Horizontal_Look);
		yLook = RewiredPlayer.GetAxis(RewiredConsts.Action.Vertical_Look);

        // Mathf.Sign returns 1 for zero, so zero input takes the positive branch and stays zero.
        // All four cached bindings must have been found, since they are read without null checks.
        if (Mathf.Sign(xLook) == 1 && rightActionMap.elementIdentifierName.Contains("Mouse"))
        {
            xLook = xLook * (CursorManager.mouseSensitivity / mouseSpeedDampner);
        } else if(Mathf.Sign(xLook) == 1)
        {
            xLook = xLook * CursorManager.mouseSensitivity;
        }
        if (Mathf.Sign(xLook) == -1 && leftActionMap.elementIdentifierName.Contains("Mouse"))
        {
            xLook = xLook * (CursorManager.mouseSensitivity / mouseSpeedDampner);
        }
        else if (Mathf.Sign(xLook) == -1)
        {
            xLook = xLook * CursorManager.mouseSensitivity;
        }

        if (Mathf.Sign(yLook) == 1 && upActionMap.elementIdentifierName.Contains("Mouse"))
        {
            yLook = yLook * (CursorManager.mouseSensitivity / mouseSpeedDampner);
        }
        else if (Mathf.Sign(yLook) == 1)
        {
            yLook = yLook * CursorManager.mouseSensitivity;
        }
        if (Mathf.Sign(yLook) == -1 && downActionMap.elementIdentifierName.Contains("Mouse"))
        {
            yLook = yLook * (CursorManager.mouseSensitivity / mouseSpeedDampner);
        }
        else if (Mathf.Sign(yLook) == -1)
        {
            yLook = yLook * CursorManager.mouseSensitivity;
        }

        // Inversion is applied after scaling, so it only flips the sign.
        if (InvertLook)
            yLook *= -1;
	}

	/// <summary>
	/// Only the flag and pitch change here. UpdateLookPos returns early while the camera is
	/// disabled.
	/// </summary>
	public void ToggleCamera(bool enabled)
	{
		cameraEnabled = enabled;

		if (enabled)
		{
            //Check if looking to far before enabling the camera as to not snap the cam direction
            xRotation = Mathf.DeltaAngle(0f, mainCam.transform.eulerAngles.x);
            // eulerAngles.x ranges from 0 to 360, so a pitch of 350 becomes -10 through
            // DeltaAngle. It is then clamped to the same ±90 range UpdateLookPos uses.
            xRotation = Mathf.Clamp(xRotation, -90f, 90f);
        }
	}

	/// <summary>
	/// Pitch turns only the camera, and yaw turns the whole player body.
	/// </summary>
	private void UpdateLookPos()
	{
        if (!cameraEnabled)
            return;

        GetLookInput(out float xMoveAxis, out float yMoveAxis);

        xRotation -= yMoveAxis;
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);

        mainCam.transform.localRotation = Quaternion.Euler(xRotation, 0, 0);
        transform.Rotate(Vector3.up * xMoveAxis);

        // The camera's local x and z are forced back to 0, while y is kept for the crouch height.
        if (mainCam.transform.localPosition.x != 0 || mainCam.transform.localPosition.z != 0)
        {
            var v = mainCam.transform.localPosition;
            v.x = 0;
            v.z = 0;

            mainCam.transform.localPosition = v;
        }
	}


	//Check if the player is looking at a set position
	//Normalized Accuracy is set between 0.5(see 90 degrees to each side of your vision) and 1(get the exact position to the pixel)
	public bool IsLookingAt(Vector3 targetPosition, float normalizedAccuracy)
	{
		Vector3 dirToTarget = (targetPosition - Camera.main.transform.position).normalized;

		// The dot product, shifted from -1..1 into 0..1, is compared with the accuracy. A target
		// 90° to the side gives dot 0, which maps to 0.5; dead ahead gives 1. The check uses
		// Camera.main, not the child camera cached in mainCam.
		return (Vector3.Dot(Camera.main.transform.forward, dirToTarget) + 1) / 2 >= normalizedAccuracy;
	}

	/// <summary>
	/// Only records the interactable and notifies subscribers. Null is passed through unchanged.
	/// </summary>
	public void SetCurrentInteractable(InteractableObject interactable)
	{
		CurrentInteractable = interactable;

		if (OnInteractableChanged != null)
			OnInteractableChanged.Invoke(interactable);
	}

	#region Held Item

	public bool PutHoldableObjectIntoPlayersHand(HoldableObject holdable, bool force = false)
	{
		// force bypasses CanHoldObjects. When refused, nothing is changed and false is returned.
		if (!CanHoldObjects && !force) return false;

		HeldObject = holdable;
		// The body is made kinematic and its clickable collider turned off so the carried item
		// cannot collide or be clicked while parented to the hand.
		HeldObject.HeldObjRigidbody.isKinematic = true;
        HeldObject.Clickable.ToggleCollider(false);

        var holdableRendererTransforms = HeldObject.GetComponentsInChildren<Transform>();

        // PauseButton keeps its layers. Every other holdable has every child moved to the
        // "HeldObjectInHand" layer.
        if (!(HeldObject is PauseButton))
        {
            for (int i = 0; i < holdableRendererTransforms.Length; i++)
            {
                holdableRendererTransforms[i].gameObject.layer = LayerMask.NameToLayer("HeldObjectInHand");
            }
        }

        HeldObject.transform.parent = HeldObjectHoldTransform;

		HeldObject.transform.localPosition = HeldObject.HoldPosition;
		HeldObject.transform.localRotation = Quaternion.Euler(HeldObject.HoldRotation);

		AudioManager.PlaySFX(HeldObject.HoldSoundFmodEvent);

		if (OnHeldItemChanged != null)
			OnHeldItemChanged.Invoke(HeldObject);
        
        // The callback is cleared after it runs, so it fires only on the first pick-up.
        holdable.onPickUpOneShot?.Invoke();
        holdable.onPickUpOneShot = null;
        
		return true;
	}

	//Returns the HoldableObject that was dropped
	public HoldableObject DropHeldObject(bool activatePhysics = false, bool usePhysicsVomit = true)
	{
        // Requires HeldObject to be non-null, since it is used without a check. The item is
        // detached, returned to physics and cleared, and the dropped item is returned.
        Vector3 dropPosition = HeldObjectDropTransform.position;

        //Check if anything was in the way of the throw position, if it was, use the hit position instead
        float distToThrowPos = (HeldObjectDropTransform.position - mainCam.transform.position).magnitude;

        // The ray runs from the camera toward the drop point, ignoring triggers. If something
        // blocks it, the item is placed one unit out from the hit surface along its normal
        // instead.
        if(Physics.Raycast(mainCam.transform.position,HeldObjectDropTransform.position - mainCam.transform.position,out RaycastHit hit, distToThrowPos,ItemThrowCheckLayerMask,QueryTriggerInteraction.Ignore))
        {
            Debug.Log(hit.collider.name + " was in the way of throw position, using hit pos insted...",hit.collider.gameObject);
            dropPosition = hit.point + hit.normal;
        }

        HeldObject.transform.position = dropPosition + HeldObject.ThrowPosOffset;

        if (HeldObject.RandomThrowRotation)
            HeldObject.transform.localRotation = UnityEngine.Random.rotation;
        else
            HeldObject.transform.localRotation = Quaternion.Euler(HeldObject.ThrowRotation);

        // The item is re-parented under the parent of its respawn point rather than left under the
        // hold transform.
        HeldObject.transform.parent = HeldObject.respawnPosition.parent;

        foreach (var t in HeldObject.GetComponentsInChildren<Transform>() )
        {
            t.gameObject.layer = LayerMask.NameToLayer("HeldObject");
        }

		HeldObject.TogglePhysics(activatePhysics);
        
        if (usePhysicsVomit)
        {
            // The impulse is DropForce forward plus DropForce up in camera space, plus
            // AdditionalThrowForce rotated by the camera. With DropForce 3 that is (0, 3, 3)
            // before the extra force.
            HeldObject.HeldObjRigidbody.AddForce((PlayerCamera.Instance.Cam.transform.forward * DropForce) + (PlayerCamera.Instance.Cam.transform.up * DropForce) + (PlayerCamera.Instance.Cam.transform.rotation * HeldObject.AdditionalThrowForce), ForceMode.Impulse);
        }

		HeldObject.Event_OnDrop();

        // A local copy keeps the item for the drop sound and the return value after HeldObject is
        // cleared.
        var heldObj = HeldObject;

        HeldObject = null;

        AudioManager.PlaySFX(heldObj.DropSoundFmodEvent);

        // Subscribers receive null here, meaning the hand is now empty.
        if (OnHeldItemChanged != null)
            OnHeldItemChanged.Invoke(HeldObject);

        return heldObj;
	}

    #endregion
}
