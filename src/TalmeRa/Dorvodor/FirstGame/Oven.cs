/*
 * Runs an oven puzzle driven by clicks on the door, the inside and two dials, with a bake started
 * when the door finishes closing. Each dial steps an index through OvenTempratures or OvenTimes,
 * and a bake compares the selected values, plus the pie tin's ingredients, against the apple and
 * meat recipes, or the candle recipe once enabled. AnimationManager callbacks set the order: door
 * animations re-enable clicks, and the bake animation ends in BakeComplete, which either finishes
 * a success or ejects the tin's contents. itemInOven, ovenIsOpen, recepieIsCorrect and
 * successfulRecepie carry state between these steps.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using TMPro;
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
	public class Oven : Resettable
	{
		public Recepie ApplePieRecepie;
		public Recepie MeatPieRecepie;
		public TapeEvent CandleRecepieEnableEvent;
		/// <summary>
		/// Set true by CandleRecepieEnableEvent and cleared as soon as a candle bake starts, so the
		/// candle recipe works once per enable.
		/// </summary>
		public bool CanUseCandleRecepie;
		public Recepie CakeCandleRecepie;
		[Space(10f)]
		public ClickableObject OvenDoor;
		public AnimationClip OpenOvenAnim;
		public AnimationClip CloseOvenAnim;
		public Transform PieInOvenTransform;
		/// <summary>
		/// Multiplies the whole, unnormalized eject direction in GetEjectForce.
		/// </summary>
		public float IngredientEjectSpeed;
		/// <summary>
		/// x and y are the min and max passed to Random.Range for the upward part of the eject
		/// force.
		/// </summary>
		public Vector2 EjectVerticalForceRandomRange = new Vector2(0.25f, 1f);
		public Vector2 EjectHorizontalForceRandomRange = new Vector2(0.1f, 0.25f);
		public AnimationClip BakeAnim;
		public EventReference IncorrectRecepieFmodEvent;
		public EventReference OvenSpitFmodEvent;
		public EventReference PlaceTinInOvenFmodEvent;
		public TapeEvent[] OvenResetEvents;
		public Transform CorrectIngredientTransform;
		public ClickableObject OvenTempratureDial;
		/// <summary>
		/// Index 0 is the starting dial position and is shown as "OFF", but its value is still
		/// compared against recipes.
		/// </summary>
		public List<int> OvenTempratures;
		public TextMeshProUGUI OvenTempratureUI;
		public ClickableObject OvenTimeDial;
		public List<int> OvenTimes;
		public TextMeshProUGUI OvenTimeUI;
		public ClickableObject OvenInsideClickable;
		[Header("Dial Vars")]
		public float DialTurnSpeed = 2f;
		public EventReference DialFmodEvent;
		public TextMeshProUGUI TempratureDegrees;
		[Header("Oven Branch")]
		public TV TVRef;
		public SceneData OvenBurningScene;
		public TapeEvent OvenBranchEnableEvent;
		public TapeEvent OvenBranchDisableEvent;
		/// <summary>
		/// While true, the next temperature dial click plays OvenBurningScene once and clears the
		/// flag.
		/// </summary>
		private bool canBranch;
		public PieIngredient Peach;
		public HoldableObject SecretTape;
		/// <summary>
		/// Set when a bake holds only the Peach; consumed, and cleared, only by an ejecting bake.
		/// </summary>
		private bool vomitSecretTape;
		/// <summary>
		/// Set by each bake's recipe check, the candle recipe's included; starts true so an
		/// animation event before any bake does not run the eject path.
		/// </summary>
		private bool recepieIsCorrect = true;
		/// <summary>
		/// The placed PieTin, or after a correct bake the recipe's success object, so clicking
		/// inside hands that object out.
		/// </summary>
		private HoldableObject itemInOven;
		/// <summary>
		/// Flipped at the start of a door click, before its animation ends; BakeComplete also sets
		/// it true.
		/// </summary>
		private bool ovenIsOpen;
		/// <summary>
		/// Left at the last recipe tried even when none matched; it is only read when
		/// recepieIsCorrect is true.
		/// </summary>
		private Recepie successfulRecepie;
		/// <summary>
		/// Every child collider, collected in Start; ejected objects ignore these until
		/// OvenEjectReset restores them.
		/// </summary>
		private Collider[] ovenColliders;
		private int ovenTempratureIndex;
		private int ovenTimeIndex;
		public override bool Initialize()
		{
			// If the base setup fails, the candle listener is not registered and false is passed
			// on.
			if (!base.Initialize())
			{
				return false;
			}
			CandleRecepieEnableEvent.AddListener(Event_EnableCandleRecepie);
			return true;
		}
		private void Start()
		{
			if (OvenTempratures.Count == 0 || OvenTimes.Count == 0)
			{
				Debug.LogError("No time or temprature values set on oven!", gameObject);
			}
			// "D2" pads to two digits, e.g. 5 shows "05"; the temperature shows "OFF" because its
			// index starts at 0.
			OvenTimeUI.text = OvenTimes[0].ToString("D2");
			OvenTempratureUI.text = "OFF";
			TempratureDegrees.gameObject.SetActive(false);
			OvenDoor.OnClickUpEvent += Event_ClickedOvenDoor;
			OvenInsideClickable.OnClickUpEvent += Event_ClickedOvenInside;
			Singleton<PlayerInputController>.Instance.OnHeldItemChanged += Event_HeldObjChanged;
			// The inside stays unclickable until the door has opened.
			OvenInsideClickable.SetClickable(false, false);
			OvenTimeDial.OnClickUpEvent += Event_ClickedOvenDial;
			OvenTempratureDial.OnClickUpEvent += Event_ClickedOvenDial;
			ovenColliders = GetComponentsInChildren<Collider>();
			OvenBranchEnableEvent.AddListener(EnableOvenBranch);
			OvenBranchDisableEvent.AddListener(DisableOvenBranch);
			for (int i = 0; i < OvenResetEvents.Length; i++)
			{
				// Any of these events returns the oven to its starting settings.
				OvenResetEvents[i].AddListener(Reset);
			}
		}
		private void Event_EnableCandleRecepie()
		{
			CanUseCandleRecepie = true;
		}
		private void EnableOvenBranch()
		{
			canBranch = true;
			Reset();
			// Reset does not hide the degrees label, so it is hidden here.
			TempratureDegrees.gameObject.SetActive(false);
		}
		public override void Reset()
		{
			// Dials go back to index 0 and identity rotation; the time display shows "00" here
			// instead of the first OvenTimes entry.
			ovenTempratureIndex = 0;
			OvenTempratureUI.text = "OFF";
			OvenTempratureDial.transform.localRotation = Quaternion.identity;
			ovenTimeIndex = 0;
			OvenTimeUI.text = "00";
			OvenTimeDial.transform.localRotation = Quaternion.identity;
			// Playing "Idle" on the open animation's animator puts the door back closed without a
			// close animation.
			Singleton<AnimationManager>.Instance.GetClipAnimator(OpenOvenAnim, null).Play("Idle");
			ovenIsOpen = false;
			// Only the reference is dropped; the object that was inside is not moved.
			itemInOven = null;
		}
		private void DisableOvenBranch()
		{
			canBranch = false;
		}
		private void Event_HeldObjChanged(HoldableObject heldItem)
		{
			// Clickability of the inside is only refreshed while the door is open.
			if (ovenIsOpen)
			{
				UpdateOvenInsideClickable();
			}
		}
		private void UpdateOvenInsideClickable()
		{
			HoldableObject holdableObject = Singleton<PlayerInputController>.Instance.HeldObject;
			// An empty oven accepts a click only from a player holding a PieTin; an occupied one
			// only from empty hands.
			if (itemInOven == null)
			{
				PieTin pieTin = holdableObject as PieTin;
				OvenInsideClickable.SetClickable(pieTin != null, false);
			}
			else
			{
				OvenInsideClickable.SetClickable(holdableObject == null, false);
			}
		}
		private void ToggleDialClickable(GameObject dial)
		{
			// Called once on click to lock the dial during its turn and again when the turn ends,
			// so each call flips the state.
			if (dial == OvenTimeDial.gameObject)
			{
				OvenTimeDial.SetClickable(!OvenTimeDial.CanClick, false);
			}
			if (dial == OvenTempratureDial.gameObject)
			{
				OvenTempratureDial.SetClickable(!OvenTempratureDial.CanClick, false);
			}
		}
		public void Event_ClickedOvenDial(GameObject clickedObj)
		{
			ToggleDialClickable(clickedObj);
			AudioManager.PlaySFX(DialFmodEvent, null, transform);
			float rotationDivisions = 0f;
			if (clickedObj == OvenTimeDial.gameObject)
			{
				// With 4 entries, index 3 wraps to (3+1)%4 = 0, and the dial turns 360/4 = 90
				// degrees.
				ovenTimeIndex = ((ovenTimeIndex + 1) % OvenTimes.Count);
				rotationDivisions = OvenTimes.Count;
				OvenTimeUI.text = OvenTimes[ovenTimeIndex].ToString("D2");
			}
			else if (clickedObj == OvenTempratureDial.gameObject)
			{
				ovenTempratureIndex = ((ovenTempratureIndex + 1) % OvenTempratures.Count);
				rotationDivisions = OvenTempratures.Count;
				if (ovenTempratureIndex == 0)
				{
					OvenTempratureUI.text = "OFF";
					TempratureDegrees.gameObject.SetActive(false);
				}
				else
				{
					OvenTempratureUI.text = OvenTempratures[ovenTempratureIndex].ToString();
					TempratureDegrees.gameObject.SetActive(true);
				}
				// Only the temperature dial can start the burning branch.
				if (canBranch)
				{
					canBranch = false;
					TVRef.CurrentTape.PlayScene(OvenBurningScene, true, true);
				}
			}
			StartCoroutine(RotateOvenDialRoutine(clickedObj, rotationDivisions));
		}
		private IEnumerator RotateOvenDialRoutine(GameObject dial, float rotationDivisions)
		{
			float percentage = 0f;
			Quaternion startRotation = dial.transform.rotation;
			Quaternion endRotation = startRotation * Quaternion.Euler(0f, 0f, 360f / rotationDivisions);
			// percentage is clamped to exactly 1 so this equality test ends the loop; with
			// DialTurnSpeed 2 a turn takes about half a second.
			while (percentage != 1f)
			{
				yield return null;
				percentage += Time.deltaTime * DialTurnSpeed;
				if (percentage > 1f)
				{
					percentage = 1f;
				}
				dial.transform.rotation = Quaternion.Lerp(startRotation, endRotation, percentage);
			}
			bool candleBakeStarted = false;
			// A candle bake can start from a dial turn only while the door is closed.
			if (CanUseCandleRecepie && !ovenIsOpen)
			{
				candleBakeStarted = CheckForCandleRecepie();
			}
			// When a candle bake started, the dial stays locked until BakeComplete unlocks it.
			if (!candleBakeStarted)
			{
				ToggleDialClickable(dial);
			}
		}
		private bool CheckForCandleRecepie()
		{
			// Only the two settings are compared; the candle recipe checks no ingredients.
			if (OvenTempratures[ovenTempratureIndex] == CakeCandleRecepie.Temprature && OvenTimes[ovenTimeIndex] == CakeCandleRecepie.Time)
			{
				if (OvenDoor.CanClick)
				{
					OvenDoor.SetClickable(false, false);
				}
				OvenTimeDial.SetClickable(false, false);
				OvenTempratureDial.SetClickable(false, false);
				successfulRecepie = CakeCandleRecepie;
				AudioManager.PlaySFX(successfulRecepie.RecepieBakeFmodEvent, null, transform);
				CanUseCandleRecepie = false;
				// Marks the bake a success so the bake animation path shows the candle object
				// instead of ejecting.
				recepieIsCorrect = true;
				Singleton<AnimationManager>.Instance.PlayAnimation(BakeAnim, BakeComplete, null);
				return true;
			}
			return false;
		}
		public void Event_ClickedOvenInside(GameObject clickedObj)
		{
			if (!ovenIsOpen)
			{
				return;
			}
			if (itemInOven != null)
			{
				// A non-tin item with children, such as a success object, gives out its last
				// HoldableObject found by GetComponentsInChildren, one per click; the oven is only
				// emptied when that is the item itself.
				if (itemInOven.transform.childCount > 0 && (itemInOven as PieTin) == null)
				{
					HoldableObject[] dishHoldables = itemInOven.GetComponentsInChildren<HoldableObject>();
					HoldableObject holdableObject = dishHoldables[dishHoldables.Length - 1];
					holdableObject.transform.parent = null;
					Singleton<PlayerInputController>.Instance.PutHoldableObjectIntoPlayersHand(holdableObject, false);
					if (holdableObject == itemInOven)
					{
						itemInOven = null;
					}
					// This early return skips the clickability refresh at the end.
					return;
				}
				else
				{
					itemInOven.transform.parent = null;
					Singleton<PlayerInputController>.Instance.PutHoldableObjectIntoPlayersHand(itemInOven, false);
					itemInOven = null;
				}
			}
			else
			{
				// The tin reference is taken before dropping, since DropHeldObject empties the
				// player's hand.
				itemInOven = (Singleton<PlayerInputController>.Instance.HeldObject as PieTin);
				HoldableObject placedTin = Singleton<PlayerInputController>.Instance.DropHeldObject(false, true);
				placedTin.transform.position = PieInOvenTransform.position;
				placedTin.transform.rotation = PieInOvenTransform.rotation;
				AudioManager.PlaySFX(PlaceTinInOvenFmodEvent, null, transform);
			}
			UpdateOvenInsideClickable();
		}
		public void Event_ClickedOvenDoor(GameObject clickedObject)
		{
			ovenIsOpen = !ovenIsOpen;
			// Door and inside stay unclickable until the open or close callback runs.
			OvenDoor.SetClickable(false, false);
			OvenInsideClickable.SetClickable(false, false);
			if (ovenIsOpen)
			{
				Singleton<AnimationManager>.Instance.PlayAnimation(OpenOvenAnim, OvenOpenAnimFinished, null);
			}
			else
			{
				Singleton<AnimationManager>.Instance.PlayAnimation(CloseOvenAnim, OvenCloseAnimFinished, null);
			}
		}
		private void OvenOpenAnimFinished()
		{
			UpdateOvenInsideClickable();
			OvenDoor.SetClickable(true, false);
		}
		private void OvenCloseAnimFinished()
		{
			// The candle recipe is checked first and, when it matches, replaces the normal bake.
			if (CanUseCandleRecepie && CheckForCandleRecepie())
			{
				return;
			}
			// With nothing, or no tin, inside, closing the door just unlocks it again.
			if (itemInOven == null || !(itemInOven is PieTin))
			{
				OvenDoor.SetClickable(true, false);
				return;
			}
			OvenTimeDial.SetClickable(false, false);
			OvenTempratureDial.SetClickable(false, false);
			PieTin pieTin = itemInOven as PieTin;
			Recepie[] recepies = new Recepie[2]
			{
				ApplePieRecepie,
				MeatPieRecepie
			};
			recepieIsCorrect = false;
			for (int i = 0; i < recepies.Length; i++)
			{
				successfulRecepie = recepies[i];
				// A recipe is skipped unless temperature, time and ingredient count all match.
				if (OvenTempratures[ovenTempratureIndex] != recepies[i].Temprature || OvenTimes[ovenTimeIndex] != recepies[i].Time || recepies[i].Ingredients.Length != pieTin.pieIngredients.Count)
				{
					continue;
				}
				int matchCount = 0;
				for (int j = 0; j < pieTin.pieIngredients.Count; j++)
				{
					for (int k = 0; k < recepies[i].Ingredients.Length; k++)
					{
						if (recepies[i].Ingredients[k] == pieTin.pieIngredients[j])
						{
							matchCount++;
						}
					}
				}
				// Counts are already equal, so e.g. recipe [A, B] with tin [B, A] gives 2 matches
				// and passes.
				if (matchCount == recepies[i].Ingredients.Length)
				{
					recepieIsCorrect = true;
					break;
				}
			}
			// Checked apart from the recipe result; the flag only has an effect if the bake
			// ejects.
			if (pieTin.pieIngredients.Count == 1 && pieTin.pieIngredients[0] == Peach)
			{
				vomitSecretTape = true;
			}
			Singleton<AnimationManager>.Instance.PlayAnimation(BakeAnim, BakeComplete, null);
			if (recepieIsCorrect)
			{
				AudioManager.PlaySFX(successfulRecepie.RecepieBakeFmodEvent, null, transform);
			}
			else
			{
				AudioManager.PlaySFX(IncorrectRecepieFmodEvent, null, transform);
			}
		}
		public void AnimEvent_ToggleItemInOven()
		{
			if (recepieIsCorrect)
			{
				// On success the tin is moved to CorrectIngredientTransform and its ingredients go
				// back under their respawn parents with physics on.
				if ((itemInOven as PieTin) != null)
				{
					PieTin pieTin = itemInOven as PieTin;
					pieTin.transform.position = CorrectIngredientTransform.position;
					for (int i = 0; i < pieTin.pieIngredients.Count; i++)
					{
						pieTin.pieIngredients[i].transform.parent = pieTin.pieIngredients[i].respawnPosition.parent;
						pieTin.pieIngredients[i].TogglePhysics(true, true);
					}
				}
				successfulRecepie.RecepieSuccessObj.gameObject.SetActive(true);
				successfulRecepie.RecepieSuccessObj.TogglePhysics(false, true);
				successfulRecepie.RecepieSuccessObj.transform.parent = PieInOvenTransform;
				successfulRecepie.RecepieSuccessObj.transform.localPosition = Vector3.zero;
				successfulRecepie.RecepieSuccessObj.transform.localRotation = Quaternion.identity;
				// The candle success object gets a fixed local offset and rotation instead of
				// sitting at the pie spot's origin.
				if (successfulRecepie == CakeCandleRecepie)
				{
					successfulRecepie.RecepieSuccessObj.transform.localPosition = new Vector3(0.334f, 0.013f, 0.013f);
					successfulRecepie.RecepieSuccessObj.transform.localRotation = Quaternion.Euler(0f, -75f, 90f);
				}
				// The success object now counts as the oven's content for later inside clicks.
				itemInOven = successfulRecepie.RecepieSuccessObj;
			}
			else
			{
				// A failed bake only plays a sound here; the ejection itself starts in
				// BakeComplete.
				AudioManager.PlaySFX(OvenSpitFmodEvent, null, transform);
			}
		}
		public void BakeComplete()
		{
			if (!recepieIsCorrect)
			{
				StartCoroutine(IngredientVomitRoutine());
			}
			else
			{
				// Achievements, marking the puzzle solved and saving happen only for apple or meat
				// pie; Steam achievements are skipped when no DorvodorSteamworks instance exists.
				if (successfulRecepie != CakeCandleRecepie)
				{
					if (Singleton<DorvodorSteamworks>.Instance)
					{
						if (successfulRecepie == ApplePieRecepie)
						{
							Singleton<DorvodorSteamworks>.Instance.UnlockAchievement("PIE_ACHIEVEMENT_1_0");
						}
						else if (successfulRecepie == MeatPieRecepie)
						{
							Singleton<DorvodorSteamworks>.Instance.UnlockAchievement("RAT_ACHIEVEMENT_1_3");
						}
					}
					Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved = true;
					Singleton<SaveManager>.Instance.Save(true);
				}
				UpdateOvenInsideClickable();
			}
			OvenDoor.SetClickable(true, false);
			OvenTimeDial.SetClickable(true, false);
			OvenTempratureDial.SetClickable(true, false);
			// Marks the oven open so the next door click plays the close animation.
			ovenIsOpen = true;
		}
		private Vector3 GetEjectForce()
		{
			// Example: up 0.5, right 0.2, speed 3 gives (forward + 0.5 up + 0.2 right) * 3.
			return ((transform.forward + transform.up * UnityEngine.Random.Range(EjectVerticalForceRandomRange.x, EjectVerticalForceRandomRange.y) + transform.right * UnityEngine.Random.Range(EjectHorizontalForceRandomRange.x, EjectHorizontalForceRandomRange.y)) * IngredientEjectSpeed);
		}
		private IEnumerator IngredientVomitRoutine()
		{
			// The tin, each ingredient and, if flagged, the secret tape are each unparented, given
			// physics and a velocity, and told to ignore the oven's colliders until their first
			// hit.
			PieTin ejectedPie = itemInOven as PieTin;
			ejectedPie.transform.parent = null;
			ejectedPie.TogglePhysics(true, true);
			ejectedPie.gameObject.layer = LayerMask.NameToLayer("IgnoreCollisionWithSelf");
			ejectedPie.HeldObjRigidbody.velocity = GetEjectForce();
			Collider pieCollider = ejectedPie.GetComponent<Collider>();
			for (int i = 0; i < ovenColliders.Length; i++)
			{
				Physics.IgnoreCollision(ovenColliders[i], pieCollider);
			}
			ejectedPie.gameObject.AddComponent<OvenEjectReset>().Initalize(ovenColliders, pieCollider);
			for (int i = 0; i < ejectedPie.pieIngredients.Count; i++)
			{
				ejectedPie.pieIngredients[i].transform.parent = null;
				ejectedPie.pieIngredients[i].TogglePhysics(true, true);
				ejectedPie.pieIngredients[i].gameObject.layer = LayerMask.NameToLayer("IgnoreCollisionWithSelf");
				ejectedPie.pieIngredients[i].HeldObjRigidbody.velocity = GetEjectForce();
				Collider objectCollider = ejectedPie.pieIngredients[i].GetComponent<Collider>();
				for (int j = 0; j < ovenColliders.Length; j++)
				{
					Physics.IgnoreCollision(ovenColliders[j], objectCollider);
				}
				ejectedPie.pieIngredients[i].gameObject.AddComponent<OvenEjectReset>().Initalize(ovenColliders, objectCollider);
			}
			if (vomitSecretTape)
			{
				if (Singleton<DorvodorSteamworks>.Instance)
				{
					Singleton<DorvodorSteamworks>.Instance.UnlockAchievement("PIE_SECRET_ACHIEVEMENT_1_8");
				}
				// The tape ignores collisions through all of its HeldObjColliders, not a single
				// collider.
				HoldableObject holdableObject = SecretTape;
				SecretTape.gameObject.SetActive(true);
				holdableObject.transform.parent = null;
				holdableObject.transform.position = ejectedPie.transform.position;
				holdableObject.TogglePhysics(true, true);
				holdableObject.gameObject.layer = LayerMask.NameToLayer("IgnoreCollisionWithSelf");
				holdableObject.HeldObjRigidbody.velocity = GetEjectForce();
				for (int i = 0; i < ovenColliders.Length; i++)
				{
					for (int j = 0; j < holdableObject.HeldObjColliders.Length; j++)
					{
						Physics.IgnoreCollision(ovenColliders[i], holdableObject.HeldObjColliders[j]);
					}
				}
				holdableObject.gameObject.AddComponent<OvenEjectReset>().Initalize(ovenColliders, holdableObject.HeldObjColliders);
				vomitSecretTape = false;
			}
			// Emptying the ingredient list and IsPieFull lets the same tin be filled again.
			ejectedPie.pieIngredients.Clear();
			ejectedPie.IsPieFull = false;
			// itemInOven is cleared and the door unlocked after one second.
			yield return new WaitForSeconds(1f);
			itemInOven = null;
			OvenDoor.SetClickable(true, false);
		}
	}
}
