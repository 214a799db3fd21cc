/*
 * Drives the player camera: the on-screen back, pause and skip buttons, a full-screen colour fade,
 * and moving the camera to and from a target transform. Zooming in detaches the camera from this
 * object and saves its local pose. Zooming out blends back to that pose and re-parents it, so
 * ZoomOut only works after a completed ZoomIn. While a zoom runs, further zoom requests are
 * refused and their callbacks are queued. Player movement and object holding are turned off during
 * the whole zoomed-in span.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/* 
 * This script is used to store variables related to the player camera.
 * It should be a component belonging to the main camera.
 * */

public class PlayerCamera : Singleton<PlayerCamera>
{
	/* Stuff to set on inspector */
	public LayerMask CameraObstructionCheckLayers;

	public Image BlackoutImage;
	public Sprite DefaultBackButtonSprite;
	public Button PauseButton;
	public Button BackButton;
	public Button SkipButton;
	public Image PauseButtonGlow;
	/// <summary>
	/// Handle of the running glow fade, kept so a new fade-in or fade-out can stop it first.
	/// </summary>
	Coroutine pauseButtonGlowCoroutine;


	/* Private variables - clean yo room */
	System.Action pauseButtonAction = null;
	/// <summary>
	/// Callbacks persist until replaced: passing a null onPress to a Display method keeps the
	/// previous action.
	/// </summary>
	System.Action backButtonAction = null;
	System.Action skipButtonAction = null;
	/// <summary>
	/// Requested visibility. UpdateButtonsVisibility applies these flags unless trailer mode
	/// overrides them.
	/// </summary>
	bool skipButtonVisible = false;
	bool pauseButtonVisible = false;
	bool backButtonVisible = false;
	/// <summary>
	/// Seconds for a zoom in or out, divided by CameraLerpMultiplier. For example, 2 seconds
	/// becomes about 0.67 seconds when the multiplier is 3.
	/// </summary>
	public float CameraLerpInTime = 2f;
	public float CameraLerpOutTime = 2f;
	public float pauseButtonGlowDuration = 0.5f;
	Vector3 camStartPos;
	Quaternion camStartRot;
	/// <summary>
	/// Camera pose relative to this object, captured at zoom-in and used to rebuild the return pose
	/// at zoom-out.
	/// </summary>
	[HideInInspector]
	public Vector3 camLocalPos;
	[HideInInspector]
	public Quaternion camLocalRot;
	/// <summary>
	/// Zoom-in destination, and also the start point of the zoom-out blend.
	/// </summary>
	Transform targetTransform;
	public Camera Cam { get; private set; }
	public bool CameraZoomedIn { get; private set; }
	public bool CameraIsZooming { get; private set; }
	/// <summary>
	/// Non-null while a fade is running; Fade refuses to start while it is set.
	/// </summary>
	Coroutine fadeRoutine;
	Coroutine currentCameraLerp;
	/// <summary>
	/// Callbacks from zoom requests refused mid-zoom. They run and are cleared only when the next
	/// zoom of the same direction finishes.
	/// </summary>
	List<Action> OtherZoomInActions = new List<Action>();
	List<Action> OtherZoomOutActions = new List<Action>();
	public static float CameraLerpMultiplier
	{
		get
		{
			if (BuildManager.developmentMode)
			{
				return 3f;
			}
			else
			{
				return 1f;
			}
		}
	}


	/// <summary>
	/// A duplicate instance returns early, so it never looks up its camera or hides its buttons.
	/// </summary>
	void Awake()
	{
		if (InstanceAlreadyExists())
			return;

		Cam = GetComponentInChildren<Camera>();

		HideButtons();


	}

	#region camera buttons

	public void Button_BackButtonPressed()
	{
		StartCoroutine(BackButtonPressedCoroutine());
	}

	IEnumerator BackButtonPressedCoroutine()
	{
		// Waits one frame before running the back action and hiding the buttons.
		yield return null; //wait for your turn

		backButtonAction?.Invoke();
		HideButtons();
	}

	public void Button_PauseButtonPressed()
	{
		pauseButtonAction?.Invoke();

		// The buttons are hidden only when the current video is Pauseable; otherwise they stay on
		// screen.
		if (Singleton<VideoManager>.Instance.currentVideo.Pauseable)
		{
			HideButtons();
		}
	}

	public void Button_SkipButtonPressed()
	{
		skipButtonAction?.Invoke();
	}

	public void StartPauseButtonGlow(bool instant = false)
	{
		if (pauseButtonGlowCoroutine != null)
		{
			StopCoroutine(pauseButtonGlowCoroutine);
		}

		PauseButtonGlow.gameObject.SetActive(true);

		if (instant)
		{
			PauseButtonGlow.color = Color.white;
		}
		else
		{
			// Each call captures a fresh counter starting at 0. A restarted fade-in therefore
			// begins fully transparent, whatever alpha the glow had.
			float lerp = 0f;
			IEnumerator PauseGlowCoroutine()
			{
				Color color = Color.white;


				while (lerp < 1f)
				{
					// The loop ends once lerp reaches or passes 1, after about
					// pauseButtonGlowDuration seconds.
					lerp += Time.deltaTime / pauseButtonGlowDuration;
					color.a = lerp;
					PauseButtonGlow.color = color;
					yield return null;
				}
			}

			pauseButtonGlowCoroutine = StartCoroutine(PauseGlowCoroutine());

		}
	}

	public void StopPauseButtonGlow(bool instant = false)
	{
		// An already hidden glow is left alone, so a running fade-in is not stopped here.
		if (!PauseButtonGlow.gameObject.activeSelf)
		{
			return;
		}

		if (pauseButtonGlowCoroutine != null)
		{
			StopCoroutine(pauseButtonGlowCoroutine);
		}

		if (instant)
		{
			PauseButtonGlow.gameObject.SetActive(false);
		}
		else
		{
			float lerp = 1f;
			IEnumerator PauseGlowCoroutine()
			{
				Color color = Color.white;


				while (lerp > 0)
				{
					lerp -= Time.deltaTime / pauseButtonGlowDuration;
					color.a = lerp;
					PauseButtonGlow.color = color;
					yield return null;
				}

				// The object is deactivated only after alpha has dropped to 0 or below.
				PauseButtonGlow.gameObject.SetActive(false);
			}

			pauseButtonGlowCoroutine = StartCoroutine(PauseGlowCoroutine());

		}
	}

	public void DisplayBackButton(bool active, Action onPress = null)
	{
		backButtonVisible = active;

		if (onPress != null)
			backButtonAction = onPress;

		UpdateButtonsVisibility();
	}

	public void DisplayPauseButton(bool active, Action onPress = null)
	{
		// Demo builds force the pause button hidden, but a passed callback is still stored.
		if (BuildManager.isDemo)
		{
			active = false;
		}

		pauseButtonVisible = active;

		if (onPress != null)
			pauseButtonAction = onPress;

		UpdateButtonsVisibility();
	}

	public void DisplaySkipButton(bool active, Action onPress = null)
	{
		if (BuildManager.isDemo)
		{
			active = false;
		}
		skipButtonVisible = active;

		if (onPress != null)
			skipButtonAction = onPress;

		UpdateButtonsVisibility();
	}

	/// <summary>
	/// Hides only the back and pause buttons; the skip button keeps its state.
	/// </summary>
	public void HideButtons()
	{
		DisplayBackButton(false);
		DisplayPauseButton(false);
	}

	/// <summary>
	/// Trailer mode hides all three buttons without clearing the visibility flags, so they are kept
	/// for later calls.
	/// </summary>
	public void UpdateButtonsVisibility()
	{
		if (BuildManager.trailerMode)
		{
			SkipButton.gameObject.SetActive(false);
			BackButton.gameObject.SetActive(false);
			PauseButton.gameObject.SetActive(false);
			return;
		}
		SkipButton.gameObject.SetActive(skipButtonVisible);
		BackButton.gameObject.SetActive(backButtonVisible);
		PauseButton.gameObject.SetActive(pauseButtonVisible);
	}

	#endregion

	#region camera fading

	/// <summary>
	/// Clearing fadeRoutine here lets a new Fade start right away.
	/// </summary>
	public void CutToBlack()
	{
		if (fadeRoutine != null)
		{
			StopCoroutine(fadeRoutine);
			fadeRoutine = null;
		}

		BlackoutImage.enabled = true;
		BlackoutImage.color = Color.black;
	}

	/// <summary>
	/// Returns null and logs an error if a fade is already running.
	/// </summary>
	public Coroutine Fade(bool fadeIn, float time, Color fadeColor)
	{
		if (fadeRoutine != null)
		{
			Debug.LogError("A fade is already running! Wait till it's finished before starting another fade!");
			return null;
		}

		return fadeRoutine = StartCoroutine(BlackFade(fadeIn, time, fadeColor));
	}

	/// <summary>
	/// Fading in goes from fadeColor to transparent black; fading out goes the other way.
	/// </summary>
	IEnumerator BlackFade(bool fadeIn, float time, Color fadeColor)
	{
		Color targetColor;
		Color startColor;
		if (fadeIn)
		{
			targetColor = new Color(0, 0, 0, 0);
			startColor = fadeColor;
		}
		else
		{
			targetColor = fadeColor;
			startColor = new Color(0, 0, 0, 0);
		}

		BlackoutImage.color = startColor;

		float progress = 0;
		// Color.Lerp clamps progress at 1, so the colour ends exactly on the target. A time of 0
		// makes progress infinite, and the fade finishes in one frame.
		while (BlackoutImage.color != targetColor)
		{
			progress += Time.deltaTime / time;
			BlackoutImage.color = Color.Lerp(startColor, targetColor, progress);
			yield return null;
		}

		fadeRoutine = null;

	}

	#endregion



	#region Zoom

	public Coroutine ZoomIn(Transform zoomInTransform, Action zoomInEndAction = null)
	{
		if (CameraIsZooming)
		{
			Debug.LogError("Camera already doing a zoom! Can't start another one...");
			// The callback is queued for the end of the next zoom-in, not run now.
			OtherZoomInActions.Add(zoomInEndAction);
			return null;
		}


		if (CameraZoomedIn)
		{
			Debug.LogError("Already zoomed in, please zoom out before zooming in again!");
			// Already zoomed in: the callback runs at once and no zoom starts.
			zoomInEndAction?.Invoke();
			return null;
		}

		return StartCoroutine(LerpCameraInRoutine(zoomInTransform, zoomInEndAction));


	}

	public Coroutine ZoomOut(Action zoomOutEndAction = null)
	{
		if (CameraIsZooming)
		{
			Debug.Log("Camera already doing a zoom! Can't start another one...");
			// Queued for the end of the next zoom-out.
			OtherZoomOutActions.Add(zoomOutEndAction);
			return null;
		}

		if (!CameraZoomedIn)
		{
			Debug.Log("Already zoomed out, please zoom in before zooming out again!");
			zoomOutEndAction?.Invoke();
			return null;
		}

		return StartCoroutine(LerpCameraOutRoutine(zoomOutEndAction));
	}

	IEnumerator LerpCameraInRoutine(Transform zoomInTransform, Action zoomInEndAction)
	{
		CameraIsZooming = true;
		Singleton<PlayerInputController>.Instance.ToggleMovement(false);
		Singleton<PlayerInputController>.Instance.CanHoldObjects = false;
		targetTransform = zoomInTransform;
		camLocalPos = Cam.transform.localPosition;
		camLocalRot = Cam.transform.localRotation;
		// The camera is unparented so it can sit at the target's world pose without following this
		// object.
		Cam.transform.parent = null;
		camStartPos = Cam.transform.position;
		camStartRot = Cam.transform.rotation;

		//check for object that might obstruct camera if I lerp there and snap instead
		if (Physics.Raycast(camStartPos, (targetTransform.position - camStartPos), out RaycastHit raycastHit, (targetTransform.position - camStartPos).magnitude, CameraObstructionCheckLayers, QueryTriggerInteraction.Ignore))
		{
			// Something in CameraObstructionCheckLayers lies on the straight path, so the camera
			// jumps instead of passing through it. Trigger colliders are ignored.
			Debug.Log($"Object '{raycastHit.transform.name}' in the way of camera lerp, snapping to position instead...");
			Cam.transform.position = targetTransform.position;
			Cam.transform.rotation = targetTransform.rotation;
			// Two end-of-frame waits follow the snap before the zoom counts as finished.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
		}
		else
		{
			float percentage = 0;
			while (Cam.transform.position != targetTransform.position)
			{
				// Vector3.Lerp clamps at 1, so the loop stops once the position reaches the
				// target. A target that moves during the loop keeps it running.
				percentage += Time.deltaTime / (CameraLerpInTime / CameraLerpMultiplier);
				Cam.transform.position = Vector3.Lerp(camStartPos, targetTransform.position, percentage);
				Cam.transform.rotation = Quaternion.Lerp(camStartRot, targetTransform.rotation, percentage);

				yield return null;
			}
		}
		// The zoom flags are updated before the callbacks run, so a callback can start a zoom-out
		// straight away.
		CameraZoomedIn = true;
		CameraIsZooming = false;
		zoomInEndAction?.Invoke();


		for (int i = 0; i < OtherZoomInActions.Count; i++)
		{
			if (OtherZoomInActions[i] != null)
			{
				OtherZoomInActions[i]();
			}
		}

		OtherZoomInActions.Clear(); // clear other actions

	}

	public IEnumerator LerpCameraOutRoutine(Action zoomOutEndAction)
	{

		CameraIsZooming = true;

		float percentage = 0;
		// The return pose is rebuilt from this object's current transform, so the camera comes
		// back to wherever the player has moved.
		Vector3 returnPos = transform.TransformPoint(camLocalPos);
		Quaternion returnRot = transform.rotation * camLocalRot;

		//check for object that might obstruct camera if I lerp there and snap instead
		if (Physics.Raycast(targetTransform.position, (returnPos - targetTransform.position), out RaycastHit raycastHit, (returnPos - targetTransform.position).magnitude, CameraObstructionCheckLayers, QueryTriggerInteraction.Ignore))
		{
			// A blocked path from the target back to the player snaps the camera straight there.
			Debug.Log($"Object '{raycastHit.transform.name}' in the way of camera lerp, snapping to position instead...");
			Cam.transform.position = returnPos;
			Cam.transform.rotation = returnRot;
		}
		else //no object in the way, do the lerp
		{
			while (Cam.transform.position != returnPos)
			{
				percentage += Time.deltaTime / (CameraLerpOutTime / CameraLerpMultiplier);
				Cam.transform.position = Vector3.Lerp(targetTransform.position, returnPos, percentage);
				Cam.transform.rotation = Quaternion.Lerp(targetTransform.rotation, returnRot, percentage);

				yield return null;
			}
		}

		// eulerAngles.x lies in [0, 360); this maps it into about [-90, 90]. For example, 350
		// becomes -10, which is then handed to the input controller as its pitch.
		var xRot = camLocalRot.eulerAngles.x;
		if (xRot > 90f)
		{
			xRot -= 360f;
		}
		if (xRot < -90f)
		{
			xRot += 360f;
		}
		Singleton<PlayerInputController>.Instance.xRotation = xRot;

		// Re-parenting only after the camera reaches the return pose keeps it from being carried
		// off by this object's transform mid-blend.
		Cam.transform.parent = transform;

		CameraZoomedIn = false;
		CameraIsZooming = false;
		Singleton<PlayerInputController>.Instance.CanHoldObjects = true;
		Singleton<PlayerInputController>.Instance.ToggleMovement(true);
		zoomOutEndAction?.Invoke();

		for (int i = 0; i < OtherZoomOutActions.Count; i++)
		{
			if (OtherZoomOutActions[i] != null)
			{
				OtherZoomOutActions[i]();
			}
		}

		OtherZoomOutActions.Clear(); // clear other actions
	}
	#endregion


	#region camera lerps

	/// <summary>
	/// Starting a new lerp stops the previous one. The new one begins from wherever the camera is
	/// at that moment.
	/// </summary>
	public Coroutine LerpCamera(Vector3 position, Quaternion rotation, float duration)
	{
		if (currentCameraLerp != null)
		{
			StopCoroutine(currentCameraLerp);
		}

		currentCameraLerp = StartCoroutine(LerpCameraCoroutine(position, rotation, duration));

		return currentCameraLerp;
	}

	IEnumerator LerpCameraCoroutine(Vector3 position, Quaternion rotation, float duration)
	{
		var startPosition = Cam.transform.position;
		var startRotation = Cam.transform.rotation;

		var percentage = 0f;
		while (percentage < 1f)
		{
			// The wait comes first, so the camera does not move on the frame the lerp starts.
			yield return null;
			percentage += Time.deltaTime / duration;

			// Clamping to 1 lands the camera exactly on the target. A duration of 0 gives infinity
			// here, so the move completes in one step.
			if (percentage > 1f)
				percentage = 1f;

			Cam.transform.rotation = Quaternion.Lerp(startRotation, rotation, percentage);
			Cam.transform.position = Vector3.Lerp(startPosition, position, percentage);
		}
	}

	#endregion
}
