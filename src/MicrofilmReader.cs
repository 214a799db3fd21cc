/*
 * Drives a zoomed-in reader where three dials set zoom, focus and rotation of a displayed image
 * and dragging the tray pans it. Clicks on the glass tray open or close it; while it is open a
 * click inserts the held microfiche or hands the inserted one back to an empty hand. An inserted
 * card's readerSprite is shown with a light on, and a short animation slides it in while blurred.
 * Blur is the distance between a focus value and a zoom-driven target, so zooming moves the point
 * of focus and the player must refocus. The dials work only after zoom-in finishes and are
 * disabled again on back.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

public class MicrofilmReader : InteractableObject
{
	[Header("Microfilm Reader")]
	public RectTransform imageContainer;

	public Image backingImage;

	public Image image;

	public Image blurImage;

	public Light lightSource;

	public DraggableDial zoomDial;

	public DraggableDial focusDial;

	public DraggableDial rotateDial;

	public DraggableSlide tray;

	public ClickableObject trayInsertClickable;

	public Transform trayEjectedPosition;

	public Transform trayInsertedPosition;

	public Transform microficheTrayPosition;

	public float zoomSensitivity = 1f;

	public float rotateSensitivity = 1f;

	public float focusSensitivity = 1f;

	public float maxBlur = 15f;

	public float maxBlurDistance = 0.2f;

	public float moveSensitivity = 1f;

	public float moveLerpSpeed = 0.3f;

	public bool inverseRotation = true;

	public bool inverseMovement = true;

	public Vector2 defaultImageSize;

	public bool trayIsOpen;

	/// <summary>
	/// Moved by the focus dial; blur comes from its distance to correctBlurValue.
	/// </summary>
	private float currentBlurValue;

	/// <summary>
	/// Moved by the zoom dial at the same focusSensitivity, so zooming shifts where focus is sharp.
	/// </summary>
	private float correctBlurValue;

	/// <summary>
	/// Pan offset before zoom scaling; Update applies it to the image each frame.
	/// </summary>
	private Vector3 unscaledPosition;

	private Microfiche heldMicrofiche;

	private Microfiche insertedMicrofiche;

	public EventReference openTraySfx;

	public EventReference closeTraySfx;

	public EventReference placeMicrofilmSfx;

	public override bool Initialize()
	{
		if (!base.Initialize())
		{
			return false;
		}
		SetImageBlur(0f);
		zoomDial.onDialChanged += AdjustZoom;
		focusDial.onDialChanged += AdjustFocus;
		rotateDial.onDialChanged += AdjustRotation;
		tray.onDrag += MoveImage;
		trayInsertClickable.OnClickUpEvent += ClickOnTray;
		// A copy of the material means setting _Size changes only this reader's blur image and not
		// the shared asset.
		blurImage.material = new Material(blurImage.material);
		SetInteractable(enabled: false);
		SetGlassTrayInteractable(enabled: true);
		lightSource.gameObject.SetActive(value: false);
		// The glass tray is unclickable while zoomed in; ZoomOutFinished turns it back on.
		onZoomInStart += delegate
		{
			SetGlassTrayInteractable(enabled: false);
		};
		// The main interact click stays off until a card is inserted and the tray is closed again.
		InteractClickable.SetClickable(state: false, disableClick: false);
		InteractClickable.DisableClick = true;
		return true;
	}

	public override void Event_OnClick(GameObject clickedObject)
	{
		base.Event_OnClick(clickedObject);
		// With the tray open, a click on the reader itself counts as a tray click.
		if (trayIsOpen)
		{
			ClickOnTray(gameObject);
		}
	}

	public override void ZoomInFinished()
	{
		base.ZoomInFinished();
		SetInteractable(enabled: true);
	}

	public override void ZoomOutFinished()
	{
		base.ZoomOutFinished();
		SetGlassTrayInteractable(enabled: true);
	}

	public override void BackButtonClicked()
	{
		base.BackButtonClicked();
		SetInteractable(enabled: false);
	}

	public void SetInteractable(bool enabled)
	{
		focusDial.clickableObject.SetClickable(enabled, disableClick: true);
		rotateDial.clickableObject.SetClickable(enabled, disableClick: true);
		zoomDial.clickableObject.SetClickable(enabled, disableClick: true);
		tray.clickableObject.SetClickable(enabled, disableClick: true);
	}

	public void SetGlassTrayInteractable(bool enabled)
	{
		trayInsertClickable.SetClickable(enabled, disableClick: true);
	}

	private void Update()
	{
		UpdateImageScaledPosition();
	}

	public void AdjustZoom(float amount)
	{
		correctBlurValue += amount * focusSensitivity;
		// The step is multiplied by the current scale so zoom grows proportionally: at scale 2, an
		// amount of 0.1 with zoomSensitivity 1 adds 0.2 on every axis.
		amount *= backingImage.rectTransform.localScale.x;
		backingImage.rectTransform.localScale += Vector3.one * (amount * zoomSensitivity);
		UpdateImageScaledPosition();
		UpdateImageBlur();
	}

	public void AdjustFocus(float amount)
	{
		currentBlurValue += amount * focusSensitivity;
		UpdateImageBlur();
	}

	public void AdjustRotation(float amount)
	{
		if (inverseRotation)
		{
			amount *= -1f;
		}
		imageContainer.Rotate(Vector3.forward, amount * rotateSensitivity, Space.Self);
	}

	/// <summary>
	/// Gaps under twice maxBlurDistance are reduced: with maxBlurDistance 0.2 the threshold is 0.4,
	/// a gap of 0.3 becomes 0.25 and a gap of 0.1 becomes -0.05, clamped to 0, so any gap up to
	/// about 0.133 gives a sharp image.
	/// </summary>
	public void UpdateImageBlur()
	{
		float blur = Mathf.Abs(correctBlurValue - currentBlurValue);
		if (blur < maxBlurDistance * 2f)
		{
			float dip = Mathf.Abs(blur - maxBlurDistance * 2f);
			blur -= dip / 2f;
		}
		blur = Mathf.Clamp(blur, 0f, maxBlur);
		SetImageBlur(blur);
	}

	public void UpdateImageScaledPosition()
	{
		// The result equals unscaledPosition times the scale: an offset of 10 at scale 3 lands at
		// 30, so panning reaches further when zoomed in.
		Vector3 zoomOffset = unscaledPosition * (backingImage.rectTransform.localScale.x - 1f);
		backingImage.rectTransform.localPosition = unscaledPosition + zoomOffset;
	}

	public void SetImageBlur(float amount)
	{
		blurImage.material.SetFloat("_Size", amount);
	}

	public void MoveImage(Vector3 direction)
	{
		if (inverseMovement)
		{
			direction *= -1f;
		}
		// Only the stored offset changes here; the image moves on the next Update.
		unscaledPosition += direction * moveSensitivity;
	}

	/// <summary>
	/// The branches are tried in order: insert the held card, then take back the inserted card into
	/// an empty hand, then simply toggle the tray; the interact click is disabled first and only
	/// re-enabled by an insert or by closing over an inserted card.
	/// </summary>
	private void ClickOnTray(GameObject go)
	{
		InteractClickable.DisableClick = true;
		if (heldMicrofiche != null && trayIsOpen)
		{
			InteractClickable.DisableClick = false;
			AllowInsertingMicrofiche(allow: false);
			InsertMicrofiche(heldMicrofiche);
			heldMicrofiche = null;
			AudioManager.PlaySFX(placeMicrofilmSfx, null, transform);
			return;
		}
		if (insertedMicrofiche != null && trayIsOpen && PlayerInputController.Instance.HeldObject == null)
		{
			PlayerInputController.Instance.PutHoldableObjectIntoPlayersHand(insertedMicrofiche, force: false);
			RemoveMicrofiche();
			return;
		}
		if (trayIsOpen)
		{
			AudioManager.PlaySFX(closeTraySfx, null, transform);
			if (insertedMicrofiche)
			{
				InteractClickable.DisableClick = false;
				InteractClickable.SetClickable(state: true, disableClick: false);
			}
		}
		else
		{
			AudioManager.PlaySFX(openTraySfx, null, transform);
			InteractClickable.SetClickable(state: false, disableClick: false);
		}
		// The toggle case flips the tray, so an open tray closes and a closed one opens.
		AllowInsertingMicrofiche(!trayIsOpen);
	}

	/// <summary>
	/// The card is dropped from the hand first if held, then parented to the tray slot at zero
	/// offset.
	/// </summary>
	public void InsertMicrofiche(Microfiche microfiche)
	{
		if (PlayerInputController.Instance.HeldObject == microfiche)
		{
			PlayerInputController.Instance.DropHeldObject();
		}
		insertedMicrofiche = microfiche;
		insertedMicrofiche.transform.SetParent(microficheTrayPosition);
		insertedMicrofiche.transform.localPosition = Vector3.zero;
		insertedMicrofiche.transform.localRotation = Quaternion.identity;
		image.sprite = insertedMicrofiche.readerSprite;
		lightSource.gameObject.SetActive(value: true);
		StartCoroutine(InsertMicroficheAnimation());
	}

	/// <summary>
	/// Over half a second the image starts 2000·t² below its rest position and out of focus by
	/// maxBlur/focusSensitivity·t²; at t 0.5 that is 500 units down and a quarter of maxBlur in
	/// blur terms, both falling to zero, and the exact starting values are restored at the end.
	/// </summary>
	private IEnumerator InsertMicroficheAnimation()
	{
		Vector3 originalPosition = unscaledPosition;
		float originalBlur = currentBlurValue;
		float timeRemaining = 0.5f;
		while (timeRemaining > 0f)
		{
			unscaledPosition = originalPosition + Vector3.down * 2000f * Mathf.Pow(timeRemaining, 2f);
			currentBlurValue = originalBlur + maxBlur * (1f / focusSensitivity) * Mathf.Pow(timeRemaining, 2f);
			UpdateImageBlur();
			timeRemaining -= Time.deltaTime;
			yield return null;
		}
		unscaledPosition = originalPosition;
		currentBlurValue = originalBlur;
	}

	public void RemoveMicrofiche()
	{
		image.sprite = null;
		insertedMicrofiche = null;
		lightSource.gameObject.SetActive(value: false);
	}

	public override void Event_OnHeldItemChanged(HoldableObject heldItem)
	{
		base.Event_OnHeldItemChanged(heldItem);
		// Picking up any microfiche turns the glass tray clickable again.
		if (heldItem != null && heldItem is Microfiche)
		{
			heldMicrofiche = heldItem as Microfiche;
			SetGlassTrayInteractable(enabled: true);
		}
		else
		{
			heldMicrofiche = null;
		}
	}

	/// <summary>
	/// Opening hides the image; closing shows the inserted card's reader sprite if there is one.
	/// </summary>
	public void AllowInsertingMicrofiche(bool allow)
	{
		trayIsOpen = allow;
		if (allow)
		{
			tray.transform.position = trayEjectedPosition.transform.position;
			image.sprite = null;
		}
		else
		{
			tray.transform.position = trayInsertedPosition.transform.position;
			if (insertedMicrofiche != null)
			{
				image.sprite = insertedMicrofiche.readerSprite;
			}
		}
	}
}
