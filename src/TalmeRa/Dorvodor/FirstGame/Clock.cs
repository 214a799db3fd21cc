/*
 * Runs a time-setting puzzle object that is either an analog clock with forward and backward
 * buttons for each hand or a radio with four clickable digits. Initialize checks the inspector
 * times, wires the button click events and seeds the current time. Zooming in enables those
 * buttons; zooming out or backing out disables them. Each click updates currentHour and
 * currentMinute and restarts CheckCorrectTimeRoutine; on the analog clock it also animates the
 * hand while that hand's buttons are toggled off. When a check finds the target time it disables
 * input, plays a sound, optionally starts ClockHandSpinWildly, sets IsLocked, backs the camera out
 * and raises ClockLockedEvent, after which StopSpinning brings the animation to its stopping time.
 */
using FMODUnity;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class Clock : InteractableObject
    {
        /// <summary>
        /// Set true only by CheckCorrectTimeRoutine when the time matches. Once it is set,
        /// held-item changes are no longer passed to the base class, and ZoomOutFinished turns off
        /// the interact clickables.
        /// </summary>
        public bool IsLocked { get; private set; }

        [Header("Clock Vars")]
        public EventReference CorrectTimeLoopFmodEvent;
        /// <summary>
        /// When true, a matching hour and minute is accepted only while isAM is false. Initialize
        /// starts isAM at true in that case, and only ClickedDigitalButton changes it.
        /// </summary>
        public bool SpecifyPM = false;
        /// <summary>
        /// Initialize logs an error unless the hours are in 1..12 and the minutes are multiples of
        /// 5; the analog buttons move minutes in steps of 5.
        /// </summary>
        public int StartingHour, StartingMinute, CorrectHour, CorrectMinute;
        /// <summary>
        /// Seconds CheckCorrectTimeRoutine waits after the latest click. On the analog clock,
        /// 1/ClockHandTurnSpeed is added so the hand animation finishes first.
        /// </summary>
        public float DelayBeforeCorrectCheck = 1f;
        public bool SpinWhenCorrect = false;
        /// <summary>
        /// Set by ClockManager once every clock is locked. ClockHandSpinWildly reads it every frame
        /// on the analog clock and every half second on the radio.
        /// </summary>
        [HideInInspector] public bool StopSpinning = false;
        /// <summary>
        /// When set, Initialize hides the hour hand, holding a ClockHand makes the clock clickable,
        /// and solving plays GrampsCorrectFmodEvent instead of the loop.
        /// </summary>
        public bool MissingHourHand;
        public EventReference PlaceHourHandFmodEvent;
        public EventReference GrampsCorrectFmodEvent;

        public GameObject HourHandObj;
        public ClickableObject HourForwardClickable, HourBackwardClickable;
        public EventReference HourHandFmodEvent;

        public GameObject MinuteHandObj;
        public ClickableObject MinuteForwardClickable, MinuteBackwardClickable;
        public EventReference MinuteHandFmodEvent;

        [Header("Analog Vars")]
        public float ClockHandTurnSpeed = 1f;
        // Parameters for wildly spinning
        public float FastSpinSpeed = 30f;
        /// <summary>
        /// Stop angles are StoppingHour*30 and StoppingMinute/5*30 degrees; for example, 5 and 15
        /// give 150 and 90. The radio prints these values when it stops blinking.
        /// </summary>
        public float StoppingHour = 5f;
        public float StoppingMinute = 15f;
        /// <summary>
        /// Degrees within which a slowing hand snaps to its stop angle; it also caps each frame's
        /// step while slowing.
        /// </summary>
        public float MinHandStoppingDistance = 5f;

        [Header("Radio Vars")]
        public bool IsRadio;
        public TextMeshProUGUI AlarmTimeUI;
        public TextMeshProUGUI AMUI;
        public TextMeshProUGUI PMUI;

        public ClickableObject HourDigit1Clickable, HourDigit2Clickable;
        public ClickableObject MinuteDigit1Clickable, MinuteDigit2Clickable;
        public EventReference DigitalTimeSetFmodEvent;

        /// <summary>
        /// Pending correctness check. Every click stops it and starts a new one, so a check only
        /// completes after input pauses for the full wait. Set to null when the wait ends.
        /// </summary>
        private Coroutine CorrectClockCheckCoroutine;

        public delegate void ClockedLockedEventHandler();
        /// <summary>
        /// Raised once when the clock locks; ClockManager listens to it to stop the animations and
        /// open the grandfather clock.
        /// </summary>
        public event ClockedLockedEventHandler ClockLockedEvent;

        /// <summary>
        /// Time the check compares against CorrectHour and CorrectMinute. Analog hours stay in
        /// 1..12 and analog minutes step by 5 through 0..55. The radio rebuilds both values from
        /// the digit fields after each click.
        /// </summary>
        private int currentHour, currentMinute;
        /// <summary>
        /// Radio display digits: hourDigit1 is 0 or 1 and minuteDigit1 is 0..5 after any click.
        /// </summary>
        private int hourDigit1, hourDigit2;
        private int minuteDigit1, minuteDigit2;
        /// <summary>
        /// False unless SpecifyPM; only hour-digit rollovers in ClickedDigitalButton change it.
        /// </summary>
        private bool isAM;

        /// <summary>
        /// Assigned only in the analog branch of Initialize, so they stay null on a radio.
        /// </summary>
        private SpriteRenderer hourForwardSprite, hourBackwardsSprite, minuteForwardSprite, minuteBackwardsSprite;

        /// <summary>
        /// While the hour hand is missing, holding a ClockHand enables the main clickable so the
        /// hand can be placed. Otherwise a locked clock ignores held-item changes, and an unlocked
        /// one uses the base handling.
        /// </summary>
        public override void Event_OnHeldItemChanged(HoldableObject heldItem)
        {
            // If the player is holding the hour hand, make the clock clickable
            if (heldItem != null && heldItem as ClockHand != null && MissingHourHand)
            {
                InteractClickable.SetClickable(true, false);
            }
            else if (!IsLocked)
                base.Event_OnHeldItemChanged(heldItem);
        }

        /// <summary>
        /// Clicking while holding a ClockHand uses the hand up without zooming in. The dropped
        /// object is deactivated, the clock's own HourHandObj is shown, and the placement sound
        /// plays.
        /// </summary>
        public override void Event_OnClick(GameObject clickedObject)
        {
            // If the player is holding the hour hand, don't zoom in, just place the hand on the clock
            if (Singleton<PlayerInputController>.Instance.HeldObject != null &&
               Singleton<PlayerInputController>.Instance.HeldObject as ClockHand != null)
            {
                Singleton<PlayerInputController>.Instance.DropHeldObject(false, true).gameObject.SetActive(false);
                HourHandObj.gameObject.SetActive(true);
                AudioManager.PlaySFX(PlaceHourHandFmodEvent, null, transform);
            }
            else
                base.Event_OnClick(clickedObject);
        }

        /// <summary>
        /// Puzzle controls respond only while zoomed in: the radio uses its four digits, the analog
        /// clock its four arrows and their sprites.
        /// </summary>
        public override void ZoomInFinished()
        {
            base.ZoomInFinished();
            if (IsRadio)
            {
                HourDigit1Clickable.SetClickable(true, true);
                HourDigit2Clickable.SetClickable(true, true);
                MinuteDigit1Clickable.SetClickable(true, true);
                MinuteDigit2Clickable.SetClickable(true, true);
            }
            else
            {
                MinuteForwardClickable.SetClickable(true, true);
                MinuteBackwardClickable.SetClickable(true, true);
                HourForwardClickable.SetClickable(true, true);
                HourBackwardClickable.SetClickable(true, true);
                minuteForwardSprite.enabled = true;
                minuteBackwardsSprite.enabled = true;
                hourForwardSprite.enabled = true;
                hourBackwardsSprite.enabled = true;
            }
        }

        /// <summary>
        /// Disables the controls again. A locked clock also disables its interact clickable and
        /// every non-null additional one, so it cannot be entered again. The arrow sprites are
        /// hidden in BackButtonClicked and on solve, not here.
        /// </summary>
        public override void ZoomOutFinished()
        {
            base.ZoomOutFinished();
            if (IsLocked)
            {
                InteractClickable.SetClickable(false, false);
                foreach (ClickableObject clickable in AdditionalInteractClickables)
                {
                    if (clickable == null)
                        continue;
                    clickable.SetClickable(false, false);
                }
            }
            if (IsRadio)
            {
                HourDigit1Clickable.SetClickable(false, true);
                HourDigit2Clickable.SetClickable(false, true);
                MinuteDigit1Clickable.SetClickable(false, true);
                MinuteDigit2Clickable.SetClickable(false, true);
            }
            else
            {
                MinuteForwardClickable.SetClickable(false, true);
                MinuteBackwardClickable.SetClickable(false, true);
                HourForwardClickable.SetClickable(false, true);
                HourBackwardClickable.SetClickable(false, true);
            }
        }

        /// <summary>
        /// Hides the arrow sprites when the player backs out; ZoomOutFinished turns off the
        /// clickables once the zoom-out completes.
        /// </summary>
        public override void BackButtonClicked()
        {
            base.BackButtonClicked();
            if (!IsRadio)
            {
                minuteForwardSprite.enabled = false;
                minuteBackwardsSprite.enabled = false;
                hourForwardSprite.enabled = false;
                hourBackwardsSprite.enabled = false;
            }
        }

        /// <summary>
        /// Returns false, leaving the clock state untouched, when base initialization fails. Bad
        /// inspector values are only logged, and setup continues with them.
        /// </summary>
        public override bool Initialize()
        {
            if (!base.Initialize())
            {
                return false;
            }
            // Error check
            if (CorrectMinute < 1 || CorrectMinute > 60 || CorrectMinute % 5 != 0)
            {
                Debug.LogError("Invalid Correct Minute set on Clock '" + gameObject.name + "'! Set minute must be a multiple of 5!", gameObject);
            }

            // Passes 0..60 in steps of 5.
            if (StartingMinute < 0 || StartingMinute > 60 || StartingMinute % 5 != 0)
            {
                Debug.LogError("Invalid Starting Minute set on Clock '" + gameObject.name + "'! Set minute must be a multiple of 5!", gameObject);
            }

            if (IsRadio)
            {
                HourDigit1Clickable.SetClickable(false, true);
                HourDigit2Clickable.SetClickable(false, true);
                MinuteDigit1Clickable.SetClickable(false, true);
                MinuteDigit2Clickable.SetClickable(false, true);

                // All four digits share one handler, which tells them apart by the clicked
                // GameObject.
                HourDigit1Clickable.OnClickUpEvent += ClickedDigitalButton;
                HourDigit2Clickable.OnClickUpEvent += ClickedDigitalButton;
                MinuteDigit1Clickable.OnClickUpEvent += ClickedDigitalButton;
                MinuteDigit2Clickable.OnClickUpEvent += ClickedDigitalButton;

                if (CorrectHour < 1 || CorrectHour > 12)
                {
                    Debug.LogError("Invalid Correct Hour set on Clock '" + gameObject.name + "'!", gameObject);
                }
                if (StartingHour < 1 || StartingHour > 12)
                {
                    Debug.LogError("Invalid Starting Hour set on Clock '" + gameObject.name + "'!", gameObject);
                }
                // Splits the hour into two display digits, using character minus '0' for each
                // digit's value: 7 gives 0 and 7, 11 gives 1 and 1.
                string hourString = StartingHour.ToString();
                if (hourString.Length < 2)
                {
                    hourDigit1 = 0;
                    hourDigit2 = hourString[0] - '0';
                }
                else
                {
                    hourDigit1 = hourString[0] - '0';
                    hourDigit2 = hourString[1] - '0';
                }
                // Same split for minutes: 5 gives 0 and 5, 45 gives 4 and 5.
                string minuteString = StartingMinute.ToString();
                if (minuteString.Length < 2)
                {
                    minuteDigit1 = 0;
                    minuteDigit2 = minuteString[0] - '0';
                }
                else
                {
                    minuteDigit1 = minuteString[0] - '0';
                    minuteDigit2 = minuteString[1] - '0';
                }

                AlarmTimeUI.text = hourDigit1.ToString() + hourDigit2.ToString() + ":" + minuteDigit1.ToString() + minuteDigit2.ToString();

                if (SpecifyPM)
                    isAM = true;

                // Exactly one of the AM and PM labels is shown at a time.
                AMUI.gameObject.SetActive(isAM);
                PMUI.gameObject.SetActive(!isAM);
            }
            else
            {
                MinuteForwardClickable.SetClickable(false, true);
                // The arrow is the first SpriteRenderer on the button or its children; it starts
                // hidden and appears on zoom-in.
                minuteForwardSprite = MinuteForwardClickable.GetComponentInChildren<SpriteRenderer>();
                minuteForwardSprite.enabled = false;

                MinuteBackwardClickable.SetClickable(false, true);
                minuteBackwardsSprite = MinuteBackwardClickable.GetComponentInChildren<SpriteRenderer>();
                minuteBackwardsSprite.enabled = false;

                HourForwardClickable.SetClickable(false, true);
                hourForwardSprite = HourForwardClickable.GetComponentInChildren<SpriteRenderer>();
                hourForwardSprite.enabled = false;

                HourBackwardClickable.SetClickable(false, true);
                hourBackwardsSprite = HourBackwardClickable.GetComponentInChildren<SpriteRenderer>();
                hourBackwardsSprite.enabled = false;

                MinuteForwardClickable.OnClickUpEvent += ClickedClockHand;
                MinuteBackwardClickable.OnClickUpEvent += ClickedClockHand;
                HourForwardClickable.OnClickUpEvent += ClickedClockHand;
                HourBackwardClickable.OnClickUpEvent += ClickedClockHand;
                // Deactivate Hour hand if missing
                if (MissingHourHand)
                {
                    HourHandObj.gameObject.SetActive(false);
                }
                // Error check
                if (CorrectHour < 1 || CorrectHour > 12)
                {
                    Debug.LogError("Invalid Correct Hour set on Clock '" + gameObject.name + "'!", gameObject);
                }
                if (StartingHour < 1 || StartingHour > 12)
                {
                    Debug.LogError("Invalid Starting Hour set on Clock '" + gameObject.name + "'!", gameObject);
                }

                // 6 degrees per minute and 30 per hour: StartingMinute 15 gives 360/(60/15) = 90,
                // and StartingHour 3 gives 360/(12/3) = 90. StartingMinute 0 makes 60/0 infinite
                // in float, so the angle comes out as 0.
                MinuteHandObj.transform.localRotation = Quaternion.Euler(0f, 0f, (360f / (60f / StartingMinute)));
                HourHandObj.transform.localRotation = Quaternion.Euler(0f, 0f, (360f / (12f / StartingHour)));
            }
            // Both modes start comparing from the inspector starting time.
            currentHour = StartingHour;
            currentMinute = StartingMinute;
            return true;
        }

        /// <summary>
        /// Non-negative remainder used for decrements: mod(-5, 60) = ((-5 % 60) + 60) % 60 = 55,
        /// where C#'s % alone gives -5.
        /// </summary>
        private int mod(int x, int m)
        {
            return ((x % m) + m) % m;
        }

        /// <summary>
        /// Advances one digit with carries, rebuilds the time and display, then restarts the
        /// delayed check.
        /// </summary>
        private void ClickedDigitalButton(GameObject clickedObj)
        {
            AudioManager.PlaySFX(DigitalTimeSetFmodEvent);
            // Cancel the checking routine
            if (CorrectClockCheckCoroutine != null)
            {
                Debug.Log("Check routine interrupted! Current time: " + currentHour.ToString() + ":" + currentMinute.ToString());
                StopCoroutine(CorrectClockCheckCoroutine);
            }
            // Hour1
            if (clickedObj == HourDigit1Clickable.gameObject)
            {
                // The tens digit flips between 0 and 1. 05 becomes 10 because 15 is past 12, and
                // 10 becomes 01 because 00 is lifted to 01. Both of those, and any change to 12
                // becoming 02, toggle isAM; 01 to 11 and 02 to 12 do not.
                hourDigit1 = (hourDigit1 + 1) % 2;
                if (hourDigit1 == 0 && hourDigit2 == 0)
                {
                    hourDigit2 = 1;
                }
                if (hourDigit1 == 1 && hourDigit2 > 2)
                {
                    hourDigit2 = 0;
                    isAM = !isAM;
                }
                if (hourDigit1 == 0)
                {
                    isAM = !isAM;
                }
            }
            // Hour2
            if (clickedObj == HourDigit2Clickable.gameObject)
            {
                // The ones digit runs 0..9 and carries into the tens: 09 becomes 10, and 12
                // becomes 13, which wraps to 01 and toggles isAM.
                hourDigit2 = (hourDigit2 + 1) % 10;
                if (hourDigit2 == 0)
                {
                    hourDigit1 = (hourDigit1 + 1) % 2;
                }
                if (hourDigit1 == 1 && hourDigit2 == 3)
                {
                    hourDigit1 = 0;
                    hourDigit2 = 1;
                    isAM = !isAM;
                }
            }
            // Minute1
            if (clickedObj == MinuteDigit1Clickable.gameObject)
            {
                // The tens digit of the minutes wraps 5 to 0 without touching the ones.
                minuteDigit1 = (minuteDigit1 + 1) % 6;
            }
            // Minute2
            if (clickedObj == MinuteDigit2Clickable.gameObject)
            {
                // The ones digit carries: 09 becomes 10, 59 becomes 00.
                minuteDigit2 = (minuteDigit2 + 1) % 10;
                if (minuteDigit2 == 0)
                {
                    minuteDigit1 = (minuteDigit1 + 1) % 6;
                }
            }
            // Recombines the digits; 0 and 7 give 7, which is compared directly against
            // CorrectHour.
            currentHour = hourDigit1 * 10 + hourDigit2;
            currentMinute = minuteDigit1 * 10 + minuteDigit2;
            AlarmTimeUI.text = hourDigit1.ToString() + hourDigit2.ToString() + ":" + minuteDigit1.ToString() + minuteDigit2.ToString();

            AMUI.gameObject.SetActive(isAM);
            PMUI.gameObject.SetActive(!isAM);

            // Start the check routine
            CorrectClockCheckCoroutine = StartCoroutine(CheckCorrectTimeRoutine());
        }

        /// <summary>
        /// Moves the time by 5 minutes or 1 hour per click, and minutes wrap without carrying into
        /// the hour. ClockHandRoutine turns the matching hand 30 degrees per click, which equals 5
        /// minutes for the minute hand and 1 hour for the hour hand.
        /// </summary>
        private void ClickedClockHand(GameObject clickedObj)
        {
            if (CorrectClockCheckCoroutine != null)
            {
                Debug.Log("Check routine interrupted! Current time: " + currentHour.ToString() + ":" + currentMinute.ToString());
                StopCoroutine(CorrectClockCheckCoroutine);
            }

            bool isForward = true;
            if (MinuteForwardClickable.gameObject == clickedObj)
            {
                // 55 wraps to 0.
                currentMinute = (currentMinute + 5) % 60;
                AudioManager.PlaySFX(MinuteHandFmodEvent);
            }
            if (MinuteBackwardClickable.gameObject == clickedObj)
            {
                currentMinute = mod(currentMinute - 5, 60);
                AudioManager.PlaySFX(MinuteHandFmodEvent);
                isForward = false;
            }
            if (HourForwardClickable.gameObject == clickedObj)
            {
                // Keeps hours in 1..12: 11 gives 12 % 12 = 0, shown as 12, and 12 gives 1.
                currentHour = (currentHour + 1) % 12;
                if (currentHour == 0)
                {
                    currentHour = 12;
                }
                AudioManager.PlaySFX(HourHandFmodEvent);
            }
            if (HourBackwardClickable.gameObject == clickedObj)
            {
                // 1 gives mod(0, 12) = 0, shown as 12, and 12 gives 11.
                currentHour = mod(currentHour - 1, 12);
                if (currentHour == 0)
                {
                    currentHour = 12;
                }
                AudioManager.PlaySFX(HourHandFmodEvent);
                isForward = false;
            }
            // Start the check routine
            CorrectClockCheckCoroutine = StartCoroutine(CheckCorrectTimeRoutine());

            // Make the buttons unclickable while the hand moves
            ToggleObjClickable(clickedObj);

            // ToggleObjClickable above disabled the clicked hand's button pair. ClockHandRoutine
            // toggles the same pair back at the end of the animation, keyed by the hand object.
            GameObject hand = null;
            if (clickedObj == HourForwardClickable.gameObject || clickedObj == HourBackwardClickable.gameObject)
            {
                hand = HourHandObj;
            }
            else
            {
                hand = MinuteHandObj;
            }

            // Animate the hand click
            StartCoroutine(ClockHandRoutine(hand, isForward));
        }

        /// <summary>
        /// Ends at once unless the save's current puzzle is the clocks episode, so the clock can
        /// only lock during that puzzle.
        /// </summary>
        private System.Collections.IEnumerator CheckCorrectTimeRoutine()
        {
            if (Singleton<SaveManager>.Instance.Data.CurrentPuzzle != "Episode 3a - Clocks")
            {
                yield break;
            }
            // Calculate the wait time based on the move animations
            float waitTime;
            if (!IsRadio)
            {
                // For example, speed 1 and delay 1 wait 2 seconds after the last click.
                waitTime = (1f / ClockHandTurnSpeed) + DelayBeforeCorrectCheck;
            }
            else
            {
                waitTime = DelayBeforeCorrectCheck;
            }
            // Counts game time frame by frame; a click stops this coroutine and discards the wait.
            for (float t = 0f; t < waitTime; t += Time.deltaTime)
            {
                yield return null;
            }
            // Cleared before the comparison, so the next click does not log an interruption or
            // stop a finished routine.
            CorrectClockCheckCoroutine = null;
            Debug.Log("Check routine finished with time '" + currentHour.ToString() + ":" + currentMinute.ToString());
            // check if correct
            if (currentHour == CorrectHour && currentMinute == CorrectMinute)
            {
                // A wrong time just ends the routine and the controls stay usable.
                if (SpecifyPM && isAM)
                {
                    yield break;
                }
                if (IsRadio)
                {
                    HourDigit1Clickable.SetClickable(false, true);
                    HourDigit2Clickable.SetClickable(false, true);
                    MinuteDigit1Clickable.SetClickable(false, true);
                    MinuteDigit2Clickable.SetClickable(false, true);
                }
                else
                {
                    MinuteForwardClickable.SetClickable(false, true);
                    MinuteBackwardClickable.SetClickable(false, true);
                    HourForwardClickable.SetClickable(false, true);
                    HourBackwardClickable.SetClickable(false, true);
                    minuteForwardSprite.enabled = false;
                    minuteBackwardsSprite.enabled = false;
                    hourForwardSprite.enabled = false;
                    hourBackwardsSprite.enabled = false;
                }
                // The clock that needed its hour hand placed plays its own solved sound; the
                // others start the loop that ClockHandSpinWildly stops later.
                if (MissingHourHand)
                {
                    AudioManager.PlaySFX(GrampsCorrectFmodEvent, null, transform);
                }
                else
                {
                    AudioManager.PlaySFX(CorrectTimeLoopFmodEvent, null, transform);
                }

                if (SpinWhenCorrect)
                {
                    SpinWildlyCoroutine = StartCoroutine(ClockHandSpinWildly());
                }

                // Set before the camera backs out, so ZoomOutFinished sees the clock as locked
                // when the zoom-out completes.
                IsLocked = true;
                Singleton<PlayerCamera>.Instance.Button_BackButtonPressed();
                if (ClockLockedEvent != null)
                {
                    ClockLockedEvent();
                }
                Debug.Log("Input time was correct, exiting...");
            }
        }

        /// <summary>
        /// Rotates the hand 30 degrees about z, negative when going backward, relative to its
        /// current world rotation over 1/ClockHandTurnSpeed seconds. percentage is clamped to
        /// exactly 1 so the loop ends on the end rotation. It then toggles that hand's buttons back
        /// on.
        /// </summary>
        private System.Collections.IEnumerator ClockHandRoutine(GameObject hand, bool rotateForward)
        {
            float percentage = 0f;
            Quaternion startRotation = hand.transform.rotation;
            Quaternion endRotation = startRotation * Quaternion.Euler(0f, 0f, 30f);
            if (!rotateForward)
            {
                endRotation = startRotation * Quaternion.Euler(0f, 0f, -30f);
            }
            while (percentage != 1f)
            {
                yield return null;
                percentage += Time.deltaTime * ClockHandTurnSpeed;
                if (percentage > 1f)
                {
                    percentage = 1f;
                }
                hand.transform.rotation = Quaternion.Lerp(startRotation, endRotation, percentage);
            }
            ToggleObjClickable(hand);
        }

        /// <summary>
        /// Running solved animation: set when a matching clock has SpinWhenCorrect, cleared when
        /// ClockHandSpinWildly finishes.
        /// </summary>
        public Coroutine SpinWildlyCoroutine { get; private set; }

        /// <summary>
        /// Analog: spins both hands until StopSpinning, then slows each one onto its stop angle and
        /// stops the loop sound. Radio: blinks the display every half second until StopSpinning,
        /// then shows the stopping time with AM and exits.
        /// </summary>
        private System.Collections.IEnumerator ClockHandSpinWildly()
        {
            if (!IsRadio)
            {
                bool correctMinute = false;
                bool correctHour = false;
                while (true)
                {
                    yield return null;

                    // check if the stop bool is set, if so, slow down and stop at coordinates
                    if (StopSpinning)
                    {
                        // if hour rotation is far away from end, keep turning
                        if (Mathf.Abs((StoppingHour * 30f) - Mathf.Floor(HourHandObj.gameObject.transform.localEulerAngles.z)) >= MinHandStoppingDistance)
                        {
                            // Each step is clamped to 1..MinHandStoppingDistance degrees.
                            // FastSpinSpeed 30 at 60 fps gives 0.25 for the hour hand, raised to 1
                            // degree per frame. The distance test uses the floored local z angle
                            // in 0..360, such as a 150-degree target for StoppingHour 5.
                            HourHandObj.gameObject.transform.rotation = HourHandObj.gameObject.transform.rotation * Quaternion.Euler(0f, 0f, Mathf.Clamp((FastSpinSpeed / 2f) * Time.deltaTime, 1f, MinHandStoppingDistance));
                        }
                        else
                        {
                            // Snaps to the exact stop angle; the flag stays true on later frames.
                            HourHandObj.gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, StoppingHour * 30f);
                            correctHour = true;
                        }
                        // if minute rotation is far away from end, keep turning
                        if (Mathf.Abs((StoppingMinute / 5f * 30f) - Mathf.Floor(MinuteHandObj.gameObject.transform.localEulerAngles.z)) >= MinHandStoppingDistance)
                        {
                            MinuteHandObj.gameObject.transform.rotation = MinuteHandObj.gameObject.transform.rotation * Quaternion.Euler(0f, 0f, Mathf.Clamp(FastSpinSpeed * Time.deltaTime, 1f, MinHandStoppingDistance));
                        }
                        else
                        {
                            MinuteHandObj.gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, StoppingMinute / 5f * 30f);
                            correctMinute = true;
                        }

                        // Both flags persist across frames, so the loop ends on the first frame
                        // where each hand has snapped.
                        if (correctMinute && correctHour)
                        {
                            AudioManager.StopSFX(CorrectTimeLoopFmodEvent, true);
                            break;
                        }
                        continue;
                    }

                    // Free spin before StopSpinning: the minute hand turns at FastSpinSpeed
                    // degrees per second, the hour hand at half that.
                    MinuteHandObj.gameObject.transform.rotation = MinuteHandObj.gameObject.transform.rotation * Quaternion.Euler(0f, 0f, FastSpinSpeed * Time.deltaTime);
                    HourHandObj.gameObject.transform.rotation = HourHandObj.gameObject.transform.rotation * Quaternion.Euler(0f, 0f, (FastSpinSpeed / 2f) * Time.deltaTime);
                }
            }
            else
            {
                bool correctTime = false;
                while (true)
                {
                    // Blinking stops while the game is paused, but the half-second waits keep
                    // running.
                    if (!Singleton<MenuManager>.Instance.GameIsPaused)
                    {
                        AlarmTimeUI.gameObject.SetActive(!AlarmTimeUI.gameObject.activeInHierarchy);
                        if (correctTime)
                        {
                            AMUI.gameObject.SetActive(true);
                            PMUI.gameObject.SetActive(false);
                            break;
                        }
                    }
                    // The stopping time is written while the display is hidden. It first appears
                    // on the next unpaused tick, which then shows AM and leaves the loop with the
                    // display visible.
                    if (StopSpinning && !AlarmTimeUI.gameObject.activeInHierarchy)
                    {
                        AudioManager.StopSFX(CorrectTimeLoopFmodEvent, true);
                        string text = "";
                        // Pads each part to two characters: 5 and 15 give 05:15.
                        if (StoppingHour < 10f)
                            text += "0" + StoppingHour.ToString();
                        else
                            text += StoppingHour.ToString();
                        text += ":";
                        if (StoppingMinute < 10f)
                            text += "0" + StoppingMinute.ToString();
                        else
                            text += StoppingMinute.ToString();
                        AlarmTimeUI.text = text;
                        correctTime = true;
                    }
                    yield return new WaitForSeconds(0.5f);
                }
            }
            SpinWildlyCoroutine = null;
        }

        /// <summary>
        /// Flips the clickable state and sprite visibility of one hand's button pair, selected by
        /// the hand or either of its buttons. It flips rather than sets, so the disable on click
        /// and the enable at the end of the animation must stay paired. Does nothing when the
        /// player has no current interactable.
        /// </summary>
        private void ToggleObjClickable(GameObject obj)
        {
            if (Singleton<PlayerInputController>.Instance.CurrentInteractable == null)
            {
                return;
            }
            if (obj == MinuteHandObj || obj == MinuteForwardClickable.gameObject || obj == MinuteBackwardClickable.gameObject)
            {
                MinuteForwardClickable.SetClickable(!MinuteForwardClickable.CanClick, false);
                MinuteBackwardClickable.SetClickable(!MinuteBackwardClickable.CanClick, false);
                minuteForwardSprite.enabled = !minuteForwardSprite.enabled;
                minuteBackwardsSprite.enabled = !minuteBackwardsSprite.enabled;
            }
            if (obj == HourHandObj || obj == HourForwardClickable.gameObject || obj == HourBackwardClickable.gameObject)
            {
                HourForwardClickable.SetClickable(!HourForwardClickable.CanClick, false);
                HourBackwardClickable.SetClickable(!HourBackwardClickable.CanClick, false);
                hourForwardSprite.enabled = !hourForwardSprite.enabled;
                hourBackwardsSprite.enabled = !hourBackwardsSprite.enabled;
            }
        }
    }
}
