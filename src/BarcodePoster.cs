/*
 * Swaps among three poster objects. Clicking stays off after Initialize until SetupTearablePoster
 * shows the tearable one. A click then shows the torn one, reveals the barcode, hands it to the
 * player and plays tearSfx at this transform.
 */
using UnityEngine;

using FMODUnity;

public class BarcodePoster : Resettable {
	public ClickableObject clickable;
	public HoldableObject barcode;
	
	public GameObject originalPoster;
	public GameObject tearablePoster;
	public GameObject tornPoster;

	public EventReference tearSfx;
	
	public override bool Initialize() {
		if (!base.Initialize()) {
			return false;
		}

		clickable.OnClickUpEvent += OnClick;
		clickable.SetClickable(false);
		
		return true;
	}

	public void SetupTearablePoster() {
		originalPoster.SetActive(false);
		tearablePoster.SetActive(true);
		clickable.SetClickable(true);
	}

	private void OnClick(GameObject go) {
		tearablePoster.SetActive(false);
		tornPoster.SetActive(true);
		barcode.gameObject.SetActive(true);
		Singleton<PlayerInputController>.Instance.PutHoldableObjectIntoPlayersHand(barcode);
		AudioManager.PlaySFX(tearSfx, null, transform);
	}

	public override void OnHeldItemChanged(HoldableObject item) {
		// Clickable only while the tearable poster shows and the player holds nothing.
		clickable.SetClickable(tearablePoster.activeSelf && item == null);
	}
}
