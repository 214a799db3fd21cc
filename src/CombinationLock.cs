/*
 * Models a dial combination lock whose wheels each have a left and a right clickable half; a click
 * steps that wheel's digit down or up (wrapping 0–9), spins its dial one tenth of a turn, and
 * stores the digit in enteredCombination. The clickables are disabled at Start, enabled when the
 * zoom-in finishes, and disabled again on back. With no submit clickable, every turn restarts a
 * delayed coroutine that runs the submit check itself; otherwise the check waits for the submit
 * click. A match sets LockIsOpen, locks all wheels and calls the virtual Success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CombinationWheel
{
    /// <summary>
    /// Chooses the local axis the dial spins around; inverseDirection negates the step so a dial
    /// modelled the other way round still turns to match its digit.
    /// </summary>
    public RotationAxis rotationAxis;

    public bool inverseDirection;

    public GameObject DialVisual;

    /// <summary>
    /// Clicking this half decrements the wheel's digit and spins the dial backwards.
    /// </summary>
    public ClickableObject LeftSideClickable;

    /// <summary>
    /// Clicking this half increments the wheel's digit and spins the dial forwards.
    /// </summary>
    public ClickableObject RightSideClickable;
}

public class CombinationLock : InteractableObject
{
    [Header("Combo Lock Vars")]
    public CombinationWheel[] CombinationWheels;

    /// <summary>
    /// Compared element by element with the integer digits, so only whole values from 0 to 9 can
    /// ever match.
    /// </summary>
    public float[] CorrectCombination;

    public ClickableObject SubmitCombinationClickable;

    public FMODUnity.EventReference DialTurnFmodEvent;
    public FMODUnity.EventReference LockOpenFmodEvent;

    public bool LockIsOpen { get; private set; }


    /// <summary>
    /// DialTurnSpeed is the fraction of one dial step done per second, so 2 makes each step take
    /// 0.5 s; DelayBeforeCorrectCheck adds waiting time before an automatic check.
    /// </summary>
    public float DialTurnSpeed = 2, DelayBeforeCorrectCheck = 1;

    /// <summary>
    /// One digit per wheel, all starting at 0.
    /// </summary>
    int[] enteredCombination;

    /// <summary>
    /// Handle to the pending automatic check, kept so a newer click or a subclass can stop it.
    /// </summary>
    public Coroutine checkCorrectCoroutine;

    public override void Start()
    {
        base.Start();
        // A mismatch is only logged; Start carries on.
        if (CorrectCombination.Length != CombinationWheels.Length)
        {
            Debug.LogError("Correct combination length on combination lock '" + gameObject.name + "' doesn't match the number of combination wheels!", gameObject);
        }
        enteredCombination = new int[CombinationWheels.Length];
        for (int i = 0; i < CombinationWheels.Length; i++)
        {
            // Both halves share one handler, which tells them apart by comparing the clicked
            // GameObject.
            CombinationWheels[i].LeftSideClickable.OnClickUpEvent += Event_ClickedOnCombinationWheel;
            CombinationWheels[i].LeftSideClickable.SetClickable(false);
            CombinationWheels[i].RightSideClickable.OnClickUpEvent += Event_ClickedOnCombinationWheel;
            CombinationWheels[i].RightSideClickable.SetClickable(false);
        }

        // A null submit clickable switches the lock to automatic checking after each turn.
        if (SubmitCombinationClickable != null)
        {
            SubmitCombinationClickable.OnClickUpEvent += Event_ClickedSubmitComboClickable;
            SubmitCombinationClickable.SetClickable(false);
        }
    }

    public override void ZoomInFinished()
    {
        base.ZoomInFinished();

        for (int i = 0; i < CombinationWheels.Length; i++)
        {
            CombinationWheels[i].LeftSideClickable.SetClickable(true);
            CombinationWheels[i].RightSideClickable.SetClickable(true);
        }

        if (SubmitCombinationClickable != null)
        {
            SubmitCombinationClickable.SetClickable(true);
        }
    }

    public override void BackButtonClicked()
    {
        base.BackButtonClicked();

        for (int i = 0; i < CombinationWheels.Length; i++)
        {
            CombinationWheels[i].LeftSideClickable.SetClickable(false);
            CombinationWheels[i].RightSideClickable.SetClickable(false);
        }

        if (SubmitCombinationClickable != null)
        {
            SubmitCombinationClickable.SetClickable(false);
        }
    }

    /// <summary>
    /// True modulo for positive m: mod(-1, 10) gives (-1 + 10) % 10 = 9, whereas C#'s -1 % 10 is
    /// -1.
    /// </summary>
    int mod(int x, int m)
    {
        return (x % m + m) % m;
    }

    private void Event_ClickedOnCombinationWheel(GameObject clickedObj)
    {
        AudioManager.PlaySFX(DialTurnFmodEvent);
        // Flips the clicked wheel's halves, which here turns them off so the wheel can't be
        // clicked again mid-spin; the rotate routine turns them back on.
        ToggleDialClickable(clickedObj);
        bool isClockWise = true;
        CombinationWheel wheelToRotate = null;
        for (int i = 0; i < CombinationWheels.Length; i++)
        {
            wheelToRotate = CombinationWheels[i];
            if (clickedObj == CombinationWheels[i].RightSideClickable.gameObject)
            {
                // Wraps 9 to 0.
                enteredCombination[i] = (enteredCombination[i] + 1) % 10;
                break;
            }
            else if (clickedObj == CombinationWheels[i].LeftSideClickable.gameObject)
            {
                // Wraps 0 to 9 through mod.
                enteredCombination[i] = mod(enteredCombination[i] - 1, 10);
                isClockWise = false;
                break;
            }
        }        

        // Ten divisions make each click a 36 degree turn.
        StartCoroutine(RotateComboLockDialRoutine(wheelToRotate, 10f, isClockWise));

        if (SubmitCombinationClickable == null)
        {
            // Stopping and restarting makes the check run only once, after the last click of a
            // quick burst.
            if(checkCorrectCoroutine != null)
            {
                StopCoroutine(checkCorrectCoroutine);
            }
            checkCorrectCoroutine = StartCoroutine(CheckCorrectCombinationRoutine());
        }
        
    }

    IEnumerator CheckCorrectCombinationRoutine()
    {
        // With the defaults 2 and 1 this waits 0.5 + 1 = 1.5 s, letting the dial animation finish
        // first.
        float waitTime = 1f / DialTurnSpeed + DelayBeforeCorrectCheck;
        for (float i = 0; i < waitTime; i += Time.deltaTime)
        {
            yield return null;
        }
        // Reuses the submit handler, passing the lock's own GameObject as the clicked object.
        Event_ClickedSubmitComboClickable(gameObject);
        checkCorrectCoroutine = null;
    }

    public bool CombinationIsCorrect()
    {
        for (int i = 0; i < CorrectCombination.Length; i++)
        {
            if (enteredCombination[i] != CorrectCombination[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Recomputes LockIsOpen on every call, so a wrong entry leaves or sets it false.
    /// </summary>
    public virtual void Event_ClickedSubmitComboClickable(GameObject clickedObj)
    {
        LockIsOpen = CombinationIsCorrect();
        // An empty CorrectCombination would pass the check vacuously, so it is forced closed here.
        if (CorrectCombination.Length < 1)
        {
            LockIsOpen = false;
        }

        if (LockIsOpen)
        {
            for (int i = 0; i < CombinationWheels.Length; i++)
            {
                CombinationWheels[i].LeftSideClickable.SetClickable(false);
                CombinationWheels[i].RightSideClickable.SetClickable(false);
            }

            Success();
        }
    }

    public virtual void Success() 
    {
        if (!LockOpenFmodEvent.IsNull)
        {
            AudioManager.PlaySFX(LockOpenFmodEvent, null, this.transform);
        }
    }

    /// <summary>
    /// Multiplying the start rotation on the right applies the step around the dial's local axis,
    /// and the lerp runs from the rotation captured at the start.
    /// </summary>
    IEnumerator RotateComboLockDialRoutine(CombinationWheel wheel, float rotationDivisions, bool rotateForwards)
    {
        float percentage = 0;

        Quaternion startRotation = wheel.DialVisual.transform.rotation;
        // Y is the default if rotationAxis is none of the three tested values.
        Vector3 eulerAmount = new Vector3(0, 360 / rotationDivisions, 0);
        if(wheel.rotationAxis == RotationAxis.X)
        {
            eulerAmount = new Vector3(360 / rotationDivisions, 0, 0);
        }
        else if (wheel.rotationAxis == RotationAxis.Y)
        {
            eulerAmount = new Vector3(0, 360 / rotationDivisions, 0);
        }
        else if (wheel.rotationAxis == RotationAxis.Z)
        {
            eulerAmount = new Vector3(0, 0, 360 / rotationDivisions);
        }

        if (wheel.inverseDirection)
        {
            eulerAmount = -eulerAmount;
        }
        Quaternion endRotation;

        if (rotateForwards)
        {
            endRotation = startRotation * Quaternion.Euler(eulerAmount);
        }
        else
        {
            endRotation = startRotation * Quaternion.Euler(-eulerAmount);
        }
        
        // The clamp below sets percentage to exactly 1, which is what ends this loop.
        while (percentage != 1)
        {
            yield return null;
            percentage += Time.deltaTime * DialTurnSpeed;
            if (percentage > 1f)
            {
                percentage = 1;
            }
            wheel.DialVisual.transform.rotation = Quaternion.Lerp(startRotation, endRotation, percentage);
        }


        // Both sides of the wheel turn back on, unless the player has left the lock or it has
        // opened meanwhile.
        if (!LockIsOpen && PlayerInputController.Instance.CurrentInteractable == this)
        {
            wheel.LeftSideClickable.SetClickable(true);
            wheel.RightSideClickable.SetClickable(true);
        }
    }


    /// <summary>
    /// Flips the current clickable state of both halves of the first wheel that owns clickedObj.
    /// </summary>
    void ToggleDialClickable(GameObject clickedObj)
    {
        for (int i = 0; i < CombinationWheels.Length; i++)
        {            
            if (clickedObj == CombinationWheels[i].LeftSideClickable.gameObject || clickedObj == CombinationWheels[i].RightSideClickable.gameObject)
            {
                CombinationWheels[i].LeftSideClickable.SetClickable(!CombinationWheels[i].LeftSideClickable.CanClick);
                CombinationWheels[i].RightSideClickable.SetClickable(!CombinationWheels[i].RightSideClickable.CanClick);
                return;
            }
        }
    }
}
