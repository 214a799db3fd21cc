/*
 * Runs a TV-static puzzle: tape events put the TV into a numbered static state, and while it lasts
 * a held microfiche can be placed in the TV's item deposit. When the TV unpauses with a card
 * deposited, the card flashes a static material for half a second, takes the next burn and reader
 * sprites, and is thrown out with a physics impulse. Each static index can be burned once, as
 * recorded in clearedStaticIndexes, and burnIndex advances with each burn so the sprites are used
 * in list order. Other tape events swap scenes on the current tape for ending, secret and
 * answer-driven branches, and store or compare typed answers in save data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using TalmeRa.Dorvodor.SecondGame;
using UnityEngine;

public class MicrofichePuzzle : Resettable
{
	public ItemDeposit itemDeposit;

	/// <summary>
	/// Indexed by burnIndex, so it needs at least as many entries as burns will happen;
	/// microficheReaderSprites is indexed the same way.
	/// </summary>
	public List<Sprite> microficheBurnSprites;

	public List<Sprite> microficheReaderSprites;

	/// <summary>
	/// Counts successful burns and picks which sprite pair the next burned card receives.
	/// </summary>
	public int burnIndex;

	/// <summary>
	/// Set by EnableStatic to 1, 2 or 3 and checked against clearedStaticIndexes to decide whether
	/// a card may still be deposited.
	/// </summary>
	public int staticIndex;

	public TapeEvent startStatic1TapeEvent;

	public TapeEvent startStatic2TapeEvent;

	public TapeEvent startStatic3TapeEvent;

	public TapeEvent endStaticTapeEvent;

	/// <summary>
	/// True from a start-static event until the end-static event or an unpause that starts a burn,
	/// and the first condition for making the deposit clickable.
	/// </summary>
	private bool tvIsStatic;

	public Material StaticMaterial;

	/// <summary>
	/// The card sitting in the deposit, or null when the slot is empty; DropMicrofiche clears it,
	/// which frees the slot.
	/// </summary>
	public Microfiche currentMicrofiche;

	public TapeEvent endTapeEvent;

	public Transform secretTapePosition;

	public TapeEvent swapSecretTapeEvent;

	public TapeEvent unlockSecretTapeEvent;

	public EventReference placeMicrofilmSfx;

	public TapeEvent ep2AnswerTapeEvent;

	public TapeEvent ep8AnswerTapeEvent;

	private bool joanneSetup;

	public EventReference secretTapeSfx;

	public List<ReplacementSceneInfoSets> replacementScenes = new List<ReplacementSceneInfoSets>();

	/// <summary>
	/// Static indexes already burned; a card is never offered the deposit again for these.
	/// </summary>
	public List<int> clearedStaticIndexes = new List<int>();

	public float dropForce = 1f;

	public float dropTorque = 1f;

	public List<ReplacementSceneInfoSets> endReplacementScenes = new List<ReplacementSceneInfoSets>();

	public List<ReplacementSceneInfoSets> secretReplacementScenes = new List<ReplacementSceneInfoSets>();

	public List<ReplacementSceneInfo> afraidReplacementScenes = new List<ReplacementSceneInfo>();

	public override bool Initialize()
	{
		if (!base.Initialize())
		{
			return false;
		}
		// These subscriptions are added once here and never removed, so Initialize must not run
		// twice on the same instance.
		itemDeposit.onDepositItem += OnDepositItemOnTV;
		itemDeposit.onRemoveItem += OnRemoveItemOnTV;
		PlayerInputController.Instance.OnHeldItemChanged += Event_OnHeldItemChanged;
		startStatic1TapeEvent.AddListener(delegate ()
		{
			EnableStatic(1);
		});
		startStatic2TapeEvent.AddListener(delegate ()
		{
			EnableStatic(2);
		});
		startStatic3TapeEvent.AddListener(delegate ()
		{
			EnableStatic(3);
		});
		endStaticTapeEvent.AddListener(DisableStatic);
		endTapeEvent.AddListener(ReplaceEndingScenes);
		endTapeEvent.AddListener(SetupJoanne);
		swapSecretTapeEvent.AddListener(ReplaceSecretScenes);
		unlockSecretTapeEvent.AddListener(UnlockSecretTape);
		ep2AnswerTapeEvent.onReceiveSignal += ReceiveEp2Answer;
		ep8AnswerTapeEvent.onReceiveSignal += ReceiveEp8Answer;
		// The deposit starts unclickable and opens only through Event_OnHeldItemChanged.
		SetItemDepositClickable(enabled: false);
		return true;
	}

	/// <summary>
	/// The flag makes the office door cutscene set up only on the first end tape event, however
	/// often that event fires.
	/// </summary>
	private void SetupJoanne()
	{
		if (!joanneSetup)
		{
			GameManager.Instance.officeDoor.SetupCutscene();
			joanneSetup = true;
		}
	}

	private void UnlockSecretTape()
	{
		HoldableObject cassetteSecretTape = TapeManager.Instance.GetCassetteSecretTape();
		cassetteSecretTape.transform.position = secretTapePosition.position;
		cassetteSecretTape.transform.rotation = secretTapePosition.rotation;
		AudioManager.PlaySFX(secretTapeSfx, null, PlayerInputController.Instance.transform);
	}

	/// <summary>
	/// Stores the raw typed answer under ScaredOfInput so ReceiveEp8Answer can use it later.
	/// </summary>
	private void ReceiveEp2Answer(TapeEvent tapeEvent, TapeEventSignal signal)
	{
		string answer = signal.GetStringValue();
		SaveManager.Instance.Data.SetVariable(SaveVariables.ScaredOfInput, answer);
	}

	/// <summary>
	/// A typed answer matching, case-insensitively, the accepted word of any applicable prompt in
	/// the current scene changes nothing; any other answer forces the earlier saved answer as the
	/// typed word and adds the afraid replacement scenes.
	/// </summary>
	private void ReceiveEp8Answer(TapeEvent tapeEvent, TapeEventSignal signal)
	{
		string answer = signal.GetStringValue();
		string scaredOfInput = SaveManager.Instance.Data.GetString(SaveVariables.ScaredOfInput);
		// With no saved answer, the fallback word is used so the forced word is never empty.
		if (string.IsNullOrEmpty(scaredOfInput))
		{
			scaredOfInput = "Episode02";
		}
		List<InputPrompt> allApplicableInputPrompts = TV.Instance.CurrentTape.CurrentScene.GetAllApplicableInputPrompts();
		for (int i = 0; i < allApplicableInputPrompts.Count; i++)
		{
			// The cast assumes every applicable prompt is a TypingPrompt.
			if ((allApplicableInputPrompts[i] as TypingPrompt).AcceptedWord.ToLower() == answer.ToLower())
			{
				return;
			}
		}
		TypingInput.Instance.OverrideForcedWord(scaredOfInput);
		for (int j = 0; j < afraidReplacementScenes.Count; j++)
		{
			TV.Instance.CurrentTape.AddReplacementScene(afraidReplacementScenes[j].originalScene, afraidReplacementScenes[j].replacementScene);
		}
	}

	private void EnableStatic(int index)
	{
		staticIndex = index;
		tvIsStatic = true;
	}

	private void DisableStatic()
	{
		tvIsStatic = false;
	}

	private void ReplaceEndingScenes()
	{
		// Each set maps all of its original scenes to that set's single replacement scene.
		for (int i = 0; i < endReplacementScenes.Count; i++)
		{
			foreach (SceneData originalScene in endReplacementScenes[i].originalScenes)
			{
				TV.Instance.CurrentTape.AddReplacementScene(originalScene, endReplacementScenes[i].replacementScene);
			}
		}
	}

	private void ReplaceSecretScenes()
	{
		// Secret replacements stop once the saved unlock count reaches 4.
		if (SaveManager.Instance.Data.GetInt(SaveVariables.SecretTapesUnlocked) >= 4)
		{
			return;
		}
		for (int i = 0; i < secretReplacementScenes.Count; i++)
		{
			foreach (SceneData originalScene in secretReplacementScenes[i].originalScenes)
			{
				TV.Instance.CurrentTape.AddReplacementScene(originalScene, secretReplacementScenes[i].replacementScene);
			}
		}
	}

	/// <summary>
	/// The deposit becomes clickable only when all four hold: static is on, a microfiche is in
	/// hand, the slot is empty and the current index is not cleared; for example, after index 2 is
	/// burned, a later EnableStatic(2) leaves it disabled.
	/// </summary>
	public virtual void Event_OnHeldItemChanged(HoldableObject heldItem)
	{
		if (tvIsStatic)
		{
			bool holdingMicrofiche = heldItem != null && heldItem is Microfiche;
			bool tvSlotEmpty = currentMicrofiche == null;
			Debug.Log("Can place microfiche on TV: " + (holdingMicrofiche && tvSlotEmpty && !clearedStaticIndexes.Contains(staticIndex)) + "\nHolding microfiche: " + (heldItem is Microfiche) + "\nMicrofiche is not currently placed on TV: " + (currentMicrofiche == null) + "\nScene is not already cleared: " + !clearedStaticIndexes.Contains(staticIndex));
		}
		if (tvIsStatic && heldItem != null && heldItem is Microfiche && currentMicrofiche == null && !clearedStaticIndexes.Contains(staticIndex))
		{
			SetItemDepositClickable(enabled: true);
		}
		else
		{
			SetItemDepositClickable(enabled: false);
		}
	}

	public void SetItemDepositClickable(bool enabled)
	{
		itemDeposit.clickableObject.SetClickable(enabled, disableClick: true);
	}

	/// <summary>
	/// Locks the deposited card so it cannot be clicked during the burn, hooks the unpause that
	/// starts the burn, and takes the card out of the TV's remove-object trigger, marking it
	/// ignored there until OnRemoveItemOnTV undoes it.
	/// </summary>
	private void OnDepositItemOnTV(HoldableObject item)
	{
		if (item is Microfiche)
		{
			SetItemDepositClickable(enabled: false);
			item.Clickable.SetClickable(state: false, disableClick: false);
			item.Clickable.DisableClick = true;
			currentMicrofiche = item as Microfiche;
			TV.Instance.onUnPauseTV += OnUnPauseTV;
			TV.Instance.RemoveObjTrigger.objectsInTrigger.Remove(item);
			TV.Instance.RemoveObjTrigger.IgnoreObject(item, ignore: true);
			AudioManager.PlaySFX(placeMicrofilmSfx, null, item.transform);
		}
	}

	private void OnRemoveItemOnTV(HoldableObject item)
	{
		if (item is Microfiche)
		{
			// Unsubscribing is a no-op when OnUnPauseTV already unhooked itself, so this is
			// harmless after a burn.
			TV.Instance.onUnPauseTV -= OnUnPauseTV;
			TV.Instance.RemoveObjTrigger.IgnoreObject(item, ignore: false);
			item.Clickable.DisableClick = false;
			item.Clickable.SetClickable(state: true, disableClick: false);
		}
	}

	private void OnUnPauseTV()
	{
		if (currentMicrofiche == null)
		{
			return;
		}
		// One burn a card: a second unpause during it starts no other.
		TV.Instance.onUnPauseTV -= OnUnPauseTV;
		// Clearing static first keeps held-item changes during the burn from reopening the
		// deposit.
		tvIsStatic = false;
		StartCoroutine(BurnMicrofiche());
	}

	/// <summary>
	/// Returns the first set whose originalScenes contains the scene, or null when none does.
	/// </summary>
	private ReplacementSceneInfoSets GetReplacementScene(SceneData sceneData)
	{
		for (int i = 0; i < replacementScenes.Count; i++)
		{
			if (replacementScenes[i].originalScenes.Contains(sceneData))
			{
				return replacementScenes[i];
			}
		}
		return null;
	}

	private IEnumerator BurnMicrofiche()
	{
		// The skip routine runs alongside and is not awaited; only the material flash is.
		StartCoroutine(VideoManager.Instance.SkipStaticRoutine());
		yield return StartCoroutine(ApplyStaticToMicrofiche());
		_ = TV.Instance.CurrentTape.CurrentScene;
		// Example: the first burn uses sprites at index 0 and leaves burnIndex at 1.
		if (!clearedStaticIndexes.Contains(staticIndex))
		{
			clearedStaticIndexes.Add(staticIndex);
			currentMicrofiche.sprite = microficheBurnSprites[burnIndex];
			currentMicrofiche.readerSprite = microficheReaderSprites[burnIndex];
			burnIndex++;
		}
		else
		{
			Debug.LogError("FAILED TO BURN MICROFILM: Scene is already cleared. This should not happen.");
		}
		yield return null;
		yield return null;
		DropMicrofiche();
	}

	/// <summary>
	/// Saves each renderer's shared materials, fills every slot with StaticMaterial so the slot
	/// count stays the same, waits half a second and then restores the saved arrays.
	/// </summary>
	private IEnumerator ApplyStaticToMicrofiche()
	{
		Dictionary<Renderer, Material[]> renderersToReset = new Dictionary<Renderer, Material[]>();
		Renderer[] renderers = currentMicrofiche.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			// A repeated renderer is logged and skipped, so its saved entry keeps the original
			// materials.
			if (!renderersToReset.TryAdd(renderers[i], renderers[i].sharedMaterials))
			{
				Debug.LogError("Duplicate renderer in reset trigger?! Renderer " + renderers[i].name + " is already in dictonary!");
				continue;
			}
			List<Material> staticMaterials = new List<Material>();
			for (int j = 0; j < renderers[i].sharedMaterials.Length; j++)
			{
				staticMaterials.Add(StaticMaterial);
			}
			renderers[i].sharedMaterials = staticMaterials.ToArray();
		}
		yield return new WaitForSeconds(0.5f);
		foreach (KeyValuePair<Renderer, Material[]> item in renderersToReset)
		{
			item.Key.sharedMaterials = item.Value;
		}
	}

	/// <summary>
	/// Expects currentMicrofiche to be set; it reparents the card under its respawn position's
	/// parent and turns physics back on before applying forces.
	/// </summary>
	public void DropMicrofiche()
	{
		itemDeposit.RemoveItem(currentMicrofiche);
		currentMicrofiche.transform.parent = currentMicrofiche.respawnPosition.parent;
		currentMicrofiche.TogglePhysics(enabled: true, toggleColliders: true);
		// The impulse points forward and up from the deposit, each scaled by dropForce.
		currentMicrofiche.HeldObjRigidbody.AddForce(itemDeposit.transform.forward * dropForce + itemDeposit.transform.up * dropForce, ForceMode.Impulse);
		Vector3 randomAxis = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
		// The torque uses a random axis with components in -1 to 1, scaled by dropTorque and a
		// second random factor in -1 to 1, so spin strength and direction vary and can be near
		// zero.
		currentMicrofiche.HeldObjRigidbody.AddTorque(randomAxis * dropTorque * UnityEngine.Random.Range(-1f, 1f));
		currentMicrofiche = null;
	}
}
