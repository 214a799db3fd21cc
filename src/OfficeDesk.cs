/*
 * Drives a desk with three key locks and an ending button. Awake makes all three locks unclickable
 * and also blocks clicks on the left and right ones. Starting the front unlock frees the right
 * lock, and starting the right frees the left. Each finished unlock fires a panel animation; the
 * last one also opens the cassette player. Pressing the button runs CompleteWithCredits, which
 * plays the end cutscene, records the bad ending, fades out, runs the credits and loops the game.
 * The button is clickable only while nothing is held.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OfficeDesk : Resettable
{
	public Animator animator;

	public CassettePlayer cassettePlayer;

	public KeyLock frontLock;

	public KeyLock leftLock;

	public KeyLock rightLock;

	public ClickableObject buttonClickable;

	[Header("Ending Cutscene")]
	public EventReference endSfx;

	public CutsceneData endCutscene;

	public GameObject monstermanda;

	public List<GameObject> joanneProps;

	public List<Rigidbody> ceilingPieces = new List<Rigidbody>();

	public float ceilingExplosiveForce = 10f;

	public GameObject soulFragment;

	public AnimationClip soulClip;

	public AnimationEventHandler soulEventHandler;

	public GameObject ceiling;

	public GameObject brokenCeiling;

	[Header("Debug")]
	public GameObject keysContainer;

	public List<Animator> animators;

	private void Awake()
	{
		frontLock.onStartUnlock += StartUnlockFront;
		rightLock.onStartUnlock += StartUnlockRight;
		leftLock.onStartUnlock += StartUnlockLeft;
		frontLock.onUnlock += UnlockFront;
		rightLock.onUnlock += UnlockRight;
		leftLock.onUnlock += UnlockLeft;
		buttonClickable.OnClickDownEvent += PressButton;
		frontLock.clickableObject.SetClickable(false);
		leftLock.clickableObject.SetClickable(false);
		rightLock.clickableObject.SetClickable(false);
		leftLock.clickableObject.DisableClick = true;
		rightLock.clickableObject.DisableClick = true;
	}

	private void StartUnlockFront()
	{
		rightLock.clickableObject.DisableClick = false;
	}

	private void StartUnlockRight()
	{
		leftLock.clickableObject.DisableClick = false;
	}

	private void StartUnlockLeft()
	{
	}

	/// <summary>
	/// The panels open in order: front unlock opens the right panel, right opens the left, left
	/// opens the top.
	/// </summary>
	private void UnlockFront()
	{
		animator.SetTrigger("RightPanelOpen");
	}

	private void UnlockRight()
	{
		animator.SetTrigger("LeftPanelOpen");
	}

	public void UnlockLeft()
	{
		animator.SetTrigger("TopPanelOpen");
		// The achievement is attempted only when that singleton exists, and is skipped otherwise.
		if (Singleton<DorvodorSteamworks>.Instance != null)
		{
			Singleton<DorvodorSteamworks>.Instance.UnlockAchievement("MICROFICHE_ACHIEVEMENT_1_9");
		}
		Singleton<AnimationManager>.Instance.PlayAnimation(cassettePlayer.openClip, null, cassettePlayer.gameObject);
	}

	private void PressButton(GameObject go)
	{
		Debug.Log("Play ending");
		StartCoroutine(CompleteWithCredits());
	}

	private IEnumerator CompleteWithCredits()
	{
		// The handlers are registered before the cutscene starts, so its "Soul" and "MM" animation
		// events find them.
		soulEventHandler.AddTrigger("Soul", delegate
		{
			soulFragment.SetActive(true);
			Singleton<AnimationManager>.Instance.PlayAnimation(soulClip);
		});
		soulEventHandler.AddTrigger("MM", delegate
		{
			// "MM" shows the monstermanda children again, swaps the ceiling for the broken one and
			// gives each piece a downward impulse of ceilingExplosiveForce.
			for (int l = 0; l < monstermanda.transform.childCount; l++)
			{
				monstermanda.transform.GetChild(l).gameObject.SetActive(true);
			}
			ceiling.SetActive(false);
			brokenCeiling.SetActive(true);
			for (int j = 0; j < ceilingPieces.Count; j++)
			{
				ceilingPieces[j].AddForce(Vector3.down * ceilingExplosiveForce, ForceMode.Impulse);
			}
		});
		for (int i = 0; i < animators.Count; i++)
		{
			animators[i].SetTrigger("play");
		}
		monstermanda.gameObject.SetActive(true);
		Singleton<CutsceneManager>.Instance.PlayAnimatedCutscene(endCutscene);
		float duration = endCutscene.clip.length;
		// The children are hidden right after their parent is shown, so only the parent is active
		// until the "MM" event.
		for (int k = 0; k < monstermanda.transform.childCount; k++)
		{
			monstermanda.transform.GetChild(k).gameObject.SetActive(false);
		}
		yield return new WaitForSeconds(1f);
		for (int k = 0; k < joanneProps.Count; k++)
		{
			joanneProps[k].gameObject.SetActive(true);
		}
		// Counting the first 1 s wait, the fade starts 3 s before the clip ends. For example, with
		// a 20 s clip the props appear at 1 s and the fade begins at 17 s.
		yield return new WaitForSeconds(duration - 4f);
		Singleton<SaveManager>.Instance.Data.SetVariable(TalmeRa.Dorvodor.SecondGame.SaveVariables.BadEndingObtained, true);
		yield return Singleton<PlayerCamera>.Instance.Fade(fadeIn: false, 2f, Color.black);
		Singleton<GameManager>.Instance.StopLibraryAmbience();
		yield return new WaitForSeconds(5f);
		if (Singleton<DorvodorSteamworks>.Instance != null)
		{
			Singleton<DorvodorSteamworks>.Instance.UnlockAchievement("BAD_ENDING_ACHIEVEMENT_1_12");
		}
		MenuSingleton<CreditsMenu>.Instance.gameObject.SetActive(true);
		// Loop runs only after the credits coroutine has finished.
		yield return MenuSingleton<CreditsMenu>.Instance.StartCredits();
		Singleton<GameManager>.Instance.Loop();
		Debug.Log("Bunker ending obtained. Reload scene");
	}

	public override void OnHeldItemChanged(HoldableObject item)
	{
		// The button can be pressed only with empty hands.
		buttonClickable.SetClickable(item == null);
	}
}
