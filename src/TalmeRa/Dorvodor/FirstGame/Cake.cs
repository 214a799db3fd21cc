/*
 * Runs the birthday cake puzzle. The cake can be clicked only while a Candle is held, and each
 * click moves the held candle into the first empty candle slot. Filling the last slot starts the
 * melt: the candle slots, the starting candle and the intact cake are hidden, and the melting mesh
 * is shown. Each singer's sound plays while the blend shape runs from 0 to 100 over CakeMeltTime.
 * When the melt finishes, the melted cake becomes active, an achievement is unlocked and the
 * puzzle is saved as solved. Clicking the melted cake with an empty hand puts the tape into the
 * player's hand.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
	public class Cake : Resettable
	{
		public ClickableObject CakeClickable;
		public SkinnedMeshRenderer CakeSkinnedMesh;
		public float CakeMeltTime = 1f;
		public EventReference CakeMeltFmodEvent;
		public ClickableObject TapeClickable;
		public ClickableObject MeltedCakeClickable;
		bool cakeMelted;
		public GameObject CakeNoCandles;
		public GameObject StartingCandle;
		public Transform[] CandlePositions;
		public BirthdaySingers[] Singers;
		HoldableObject tapeHoldObj;

		private void Start()
		{
			CakeSkinnedMesh.gameObject.SetActive(false);

			PlayerInputController.Instance.OnHeldItemChanged += Event_HeldItemChanged;
			CakeClickable.OnClickUpEvent += Event_ClickedOnCake;
			CakeClickable.SetClickable(false, false);
			TapeClickable.SetClickable(false, true);
			tapeHoldObj = TapeClickable.GetComponent<HoldableObject>();
			MeltedCakeClickable.OnClickUpEvent += Event_ClickedOnMeltedCake;
		}

		void Event_HeldItemChanged(HoldableObject heldItem)
		{ 
			bool isCandle = heldItem is Candle;
			// The clickable state is recomputed on every held-item change, so the cake can be
			// clicked only while the held item is a Candle.
			CakeClickable.SetClickable(isCandle, false);

			if (cakeMelted)
			{
				// Once the cake has melted, it can be clicked only with an empty hand.
				MeltedCakeClickable.SetClickable(heldItem == null, false);
			}
		}

        private void Event_ClickedOnMeltedCake(GameObject clickedObj)
        {
			PlayerInputController.Instance.PutHoldableObjectIntoPlayersHand(tapeHoldObj, false);
			MeltedCakeClickable.SetClickable(false, false);
			// Clearing cakeMelted stops later held-item changes from making the melted cake
			// clickable again, so the tape can be taken only once.
			cakeMelted = false;
        }

        void Event_ClickedOnCake(GameObject clickedObj)
		{
			for (int i = 0; i < CandlePositions.Length; i++)
			{
				// A slot counts as empty when its transform has no children. Slots fill in array
				// order.
				if (CandlePositions[i].childCount == 0)
				{
					// The dropped object is taken to be a candle, because the cake can only be
					// clicked while a candle is held.
					Component placedCandle = PlayerInputController.Instance.DropHeldObject();
					placedCandle.transform.parent = CandlePositions[i];
					placedCandle.transform.localPosition = Vector3.zero;
					placedCandle.transform.localRotation = Quaternion.identity;

					// With three slots, the click that fills slot 2 after slots 0 and 1 are full
					// starts the melt.
					if (i == CandlePositions.Length - 1) //last candle
					{
						StartCoroutine(MeltCakeRoutine());
					}
					break;
				}
			}
		}

		IEnumerator MeltCakeRoutine()
		{
			AudioManager.PlaySFX(CakeMeltFmodEvent, null, transform);

			for (int i = 0; i < CandlePositions.Length; i++)
				CandlePositions[i].gameObject.SetActive(false);

			StartingCandle.SetActive(false);
			CakeNoCandles.gameObject.SetActive(false);
			CakeSkinnedMesh.gameObject.SetActive(true);

			for (int i = 0; i < Singers.Length; i++)
				AudioManager.PlaySFX(Singers[i].SingerFmodEvent, null, Singers[i].SingerPosition);

			float cakeMeltBlend = 0;
			while (cakeMeltBlend < 1f)
			{
				yield return null;
				// The melt weight reaches 100 after about CakeMeltTime seconds. For example, a
				// CakeMeltTime of 1 at 60 fps adds about 1.67 to the weight per frame.
				cakeMeltBlend += Time.deltaTime / CakeMeltTime;
				CakeSkinnedMesh.SetBlendShapeWeight(0, cakeMeltBlend * 100f);
			}

			cakeMelted = true;

			MeltedCakeClickable.gameObject.SetActive(true);
			if (DorvodorSteamworks.Instance != null)
			{
				DorvodorSteamworks.Instance.UnlockAchievement("BIRTHDAY_ACHIEVEMENT_1_6");
			}

			// Marking the puzzle solved and saving happen only after the melt animation has fully
			// run.
			SaveManager.Instance.Data.CurrentPuzzleSolved = true;
			SaveManager.Instance.Save(true);
		}
	}

	[System.Serializable]
	public class BirthdaySingers
	{
		public Transform SingerPosition;
		public EventReference SingerFmodEvent;
	}
}
