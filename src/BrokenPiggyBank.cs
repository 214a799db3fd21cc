/*
 * Piggy bank that can be smashed only while the player holds a Hammer. OnHeldItemChanged turns
 * clicking on and off, and a click shows particles and plays a sound, reveals the train piece and
 * hides the bank. Instance finds the bank lazily, including one that is inactive.
 */
using UnityEngine;

public class BrokenPiggyBank : Resettable
{
	private static BrokenPiggyBank _instance;
	public ParticleSystem particleSystem;
	public ClickableObject clickable;
	public HoldableObject trainPiece;
	public FMODUnity.EventReference breakSfx;

	public static BrokenPiggyBank Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<BrokenPiggyBank>(true);
			}
			return _instance;
		}
	}

	public override bool Initialize()
	{
		if (!base.Initialize())
		{
			return false;
		}

		clickable.SetClickable(false);
		clickable.OnClickDownEvent += OnClick;
		return true;
	}

	void OnClick(GameObject go)
	{
		Singleton<PlayerInputController>.Instance.HeldObject.holdRelease = true;
		// The particles are unparented because deactivating the bank below would otherwise
		// deactivate them too, cutting the effect short.
		particleSystem.transform.parent = null;
		particleSystem.Play();
		AudioManager.PlaySFX(breakSfx, null, particleSystem.transform);
		trainPiece.gameObject.SetActive(true);
		trainPiece.SetOverrideRespawnPosition(null, trainPiece.transform.position, trainPiece.transform.rotation);
		gameObject.SetActive(false);
	}

	public override void OnHeldItemChanged(HoldableObject item)
	{
		clickable.SetClickable(item is Hammer);
	}
}
