/*
 * Runs the piggy bank coin puzzle. The bank keeps a coin count, and tape event signals may change
 * it only while the bank sits in its item deposit; the count shows on a text mesh as count/goal.
 * Deposit and removal events call UpdateState, which sets canChangeCoins and also toggles the
 * pause button glow in the mode chosen by the pause glow tape events. When the tape end event
 * fires, CheckExplode resets the count unless it equals the goal exactly. At the goal it runs
 * ExplodeCoroutine, which shakes the bank until the player is close and looking, releases the
 * tape, hides the bank and saves the puzzle as solved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalmeRa.Dorvodor.SecondGame;
using UnityEngine;

public class PiggyBank : HoldableObject
{
    /// <summary>
    /// Which glow rule UpdateState follows: None leaves the glow alone, Piggy glows while the bank
    /// is in the deposit, and NoPiggy glows while it is out.
    /// </summary>
    public enum PauseButtonState
    {
        None,
        Piggy,
        NoPiggy,
    }

    [Header("Piggy Bank")]
    public TMPro.TextMeshPro text;
    public TapeComponent tape;
    public ItemDeposit itemDeposit;
    public ParticleSystem particleSystem;

    /// <summary>
    /// True only while the bank is inside itemDeposit. UpdateState sets it, and both signal
    /// handlers check it before touching coins.
    /// </summary>
    public bool canChangeCoins = false;
    public int coins = 0;
    public int coinGoal = 10;
    /// <summary>
    /// Camera distance the player must come within, while also looking at the bank, before the
    /// final shake starts. It is also drawn as a gizmo.
    /// </summary>
    public float explodeProximity = 3f;
    public float explodeTime = 3f;
    public float tapeThrowForce = 3f;

    public TapeEvent adjustCoinsEvent;
    public TapeEvent setCoinsEvent;
    public TapeEvent resetCoinsEvent;
    public TapeEvent tapeEndEvent;

    public TapeEvent startPauseGlowIfPiggyTapeEvent;
    public TapeEvent startPauseGlowIfNoPiggyTapeEvent;
    public TapeEvent stopPauseGlowTapeEvent;

    public FMODUnity.EventReference gainCoinsSfx;
    public FMODUnity.EventReference loseCoinsSfx;
    public FMODUnity.EventReference correctCoinsSfx;
    public FMODUnity.EventReference resetCoinsSfx;
    public FMODUnity.EventReference negativeTenCoinsSfx;
    public FMODUnity.EventReference shakeSfx;
    public FMODUnity.EventReference explodeSfx;

    public Color defaultTextColor;
    public Color overflowTextColor;

    PauseButtonState pauseButtonState = PauseButtonState.None;

    /// <summary>
    /// Index into PuzzleManager.Puzzles whose name is recorded as solved after the explosion.
    /// </summary>
    public int puzzleIndex = 0;

    /// <summary>
    /// Returns false without subscribing anything when the base initialization fails.
    /// </summary>
    public override bool Initialize()
    {
        if (base.Initialize() == false)
            return false;


        this.itemDeposit.onDepositItem += UpdateState;
        this.itemDeposit.onRemoveItem += UpdateState;


        this.adjustCoinsEvent.onReceiveSignal += Event_OnAdjustCoins;
        this.setCoinsEvent.onReceiveSignal += Event_OnSetCoins;
        this.resetCoinsEvent.AddListener(this.ResetCoins);

        this.tapeEndEvent.AddListener(this.CheckExplode);

        // Shows the starting count before any signal arrives; with coins 0 and goal 10 it reads
        // 00/10.
        this.UpdateText();

        this.startPauseGlowIfPiggyTapeEvent.AddListener(this.StartPauseGlowIfPiggy);
        this.startPauseGlowIfNoPiggyTapeEvent.AddListener(this.StartPauseGlowIfNoPiggy);
        this.stopPauseGlowTapeEvent.AddListener(this.StopPauseButtonGlow);
        
        return true;
    }

    /// <summary>
    /// Sets NoPiggy mode and glows at once if the bank is already out of the deposit. After that,
    /// UpdateState flips the glow on each deposit or removal.
    /// </summary>
    void StartPauseGlowIfNoPiggy()
    {
        // only starts pause glow in first puzzle. sounds random but its for when the player selects the piggy bank puzzle again
        if(Singleton<PuzzleManager>.Instance.CurrentPuzzle.Id != PuzzleId.Database)
        {
            return;
        }
        
        pauseButtonState = PauseButtonState.NoPiggy;

        if(itemDeposit.ContainsItem(this) == false)
        {
            Singleton<PlayerCamera>.Instance.StartPauseButtonGlow();
        }
    }

    /// <summary>
    /// Mirror of StartPauseGlowIfNoPiggy: sets Piggy mode and glows now only if the bank is already
    /// in the deposit.
    /// </summary>
    void StartPauseGlowIfPiggy()
    {
        // only starts pause glow in first puzzle. sounds random but its for when the player selects the piggy bank puzzle again
        if(Singleton<PuzzleManager>.Instance.CurrentPuzzle.Id != PuzzleId.Database)
        {
            return;
        }

        pauseButtonState = PauseButtonState.Piggy;

        if(itemDeposit.ContainsItem(this))
        {
            Singleton<PlayerCamera>.Instance.StartPauseButtonGlow();
        }
    }

    /// <summary>
    /// Also clears the mode, so later deposits and removals leave the glow alone.
    /// </summary>
    void StopPauseButtonGlow()
    {
        Singleton<PlayerCamera>.Instance.StopPauseButtonGlow();
        pauseButtonState = PauseButtonState.None;
    }

    /// <summary>
    /// Keeps the shake sound from outliving the bank when it is disabled mid-shake.
    /// </summary>
    void OnDisable()
    {
        AudioManager.StopSFX(this.shakeSfx);
    }

    /// <summary>
    /// The bank is clickable only while no interactable is set.
    /// </summary>
    public override void OnInteractableChanged(InteractableObject interactable)
    {
        this.Clickable.SetClickable(interactable == null);
    }

    /// <summary>
    /// Removes the two signal handlers that Initialize added with +=.
    /// </summary>
    void OnDestroy()
    {
        this.adjustCoinsEvent.onReceiveSignal -= Event_OnAdjustCoins;
        this.setCoinsEvent.onReceiveSignal -= Event_OnSetCoins;
    }

    /// <summary>
    /// Plays the reset sound itself, then zeroes the count silently so no gain or lose sound plays
    /// on top.
    /// </summary>
    public void ResetCoins()
    {
        AudioManager.PlaySFX(this.resetCoinsSfx, null, this.transform);
        this.SetCoins(0, true);
    }

    /// <summary>
    /// Adds the signal's first int value to the count; ignored unless the bank is in the deposit.
    /// </summary>
    public void Event_OnAdjustCoins(TapeEvent tapeEvent, TapeEventSignal signal)
    {
            if (this.canChangeCoins == false)
            return;

        this.AdjustCoins(signal.GetIntValue(0));
    }

    /// <summary>
    /// Sets the count to the signal's first int value, under the same deposit rule.
    /// </summary>
    public void Event_OnSetCoins(TapeEvent tapeEvent, TapeEventSignal signal)
    {
        if (this.canChangeCoins == false)
            return;

        this.SetCoins(signal.GetIntValue(0));
    }

    /// <summary>
    /// Recomputes canChangeCoins from the deposit's contents rather than from the passed item, and
    /// plays the bank's physics sound when it is in. In Piggy or NoPiggy mode it then starts or
    /// stops the glow to match.
    /// </summary>
    public void UpdateState(HoldableObject item)
    {
        this.canChangeCoins = this.itemDeposit.ContainsItem(this);
        if (this.canChangeCoins)
        {
            AudioManager.PlaySFX(this.PhysSoundFmodEvent, null, this.transform);
        }

        Debug.Log(pauseButtonState + " : " + canChangeCoins);

        if(pauseButtonState == PauseButtonState.NoPiggy)
        {
            if(this.canChangeCoins)
            {
                Singleton<PlayerCamera>.Instance.StopPauseButtonGlow(true);
            }
            else
            {
                Singleton<PlayerCamera>.Instance.StartPauseButtonGlow(true);
            }
            
        }
        else if(pauseButtonState == PauseButtonState.Piggy)
        {
            if(this.canChangeCoins)
            {
                Singleton<PlayerCamera>.Instance.StartPauseButtonGlow(true);
            }
            else
            {
                Singleton<PlayerCamera>.Instance.StopPauseButtonGlow(true);
            }
        }
    }

    /// <summary>
    /// Relative change: coins 7 with difference -2 gives SetCoins(5).
    /// </summary>
    public void AdjustCoins(int difference)
    {
        this.SetCoins(this.coins + difference);
    }

    /// <summary>
    /// Every sound choice compares the new amount with the count before it is assigned.
    /// </summary>
    public void SetCoins(int amount, bool silent = false)
    {
        Debug.Log("Set coins: " + amount);
        if(silent == false)
        {
            // No gain or lose sound plays while the count already equals the goal.
            if(coins != coinGoal)
            {
                if(amount > coins)
                {
                    AudioManager.PlaySFX(this.gainCoinsSfx, null, this.transform);
                }

                if(amount < coins)
                {
                    AudioManager.PlaySFX(this.loseCoinsSfx, null, this.transform);
                }
            }
                        
            // Tests the count before this change, so going from -10 to -9 plays this sound along
            // with the gain sound.
            if(coins <= -10)
            {
                AudioManager.PlaySFX(this.negativeTenCoinsSfx, null, this.transform);
            }
        }
        
        this.coins = amount;
        this.UpdateText();

        // At the goal this overrides the colour UpdateText chose with green.
        if(this.coins == this.coinGoal)
        {
            this.text.color = Color.green;
            if(silent == false)
            {
                AudioManager.PlaySFX(this.correctCoinsSfx, null, this.transform);
            }
        }
    }

    void UpdateText()
    {
        // D2 pads to two digits: 5 of 10 reads 05/10, and -3 reads -03/10.
        this.text.text = this.coins.ToString("D2") + "/" + coinGoal.ToString("D2");
        
        // Only counts above the goal get the overflow colour; SetCoins may then turn an exact
        // match green.
        if(this.coins > this.coinGoal)
        {
            this.text.color = this.overflowTextColor;
        }
        else
        {
            this.text.color = this.defaultTextColor;
        }
    }

    /// <summary>
    /// Runs when the tape ends. Only an exact match explodes; any other count, above or below,
    /// resets to zero.
    /// </summary>
    void CheckExplode()
    {
        if (this.coins == this.coinGoal)
        {
            this.Explode();
            return;
        }

        this.ResetCoins();
    }

    public void Explode()
    {
        StartCoroutine(ExplodeCoroutine());
    }

    /// <summary>
    /// Once this starts, the bank can no longer be clicked or picked up.
    /// </summary>
    IEnumerator ExplodeCoroutine()
    {
        AudioManager.PlaySFX(this.shakeSfx, null, this.transform);
        this.Clickable.SetClickable(false);
        this.canPickUp = false;

        float distance = (this.transform.position - Camera.main.transform.position).magnitude;
        Vector3 origin = this.transform.position;

        // Both conditions must hold at once to leave this loop: the camera within
        // explodeProximity, and IsLookingAt passing at 0.97. Until then the bank jitters up to
        // 0.02 on each axis around its start position every frame.
        while (distance > this.explodeProximity || Singleton<PlayerInputController>.Instance.IsLookingAt(this.transform.position, 0.97f) == false)
        {
            distance = (this.transform.position - Camera.main.transform.position).magnitude;
            float deviation = 0.02f;
            this.transform.position = origin + new Vector3(UnityEngine.Random.Range(-deviation, deviation), UnityEngine.Random.Range(-deviation, deviation), UnityEngine.Random.Range(-deviation, deviation));
            yield return new WaitForSeconds(0);
        }
        
        float time = 0;
        float lastFrameTime = Time.timeSinceLevelLoad;
        
        // Jitter grows with the square of elapsed time, up to 0.05 at explodeTime. With
        // explodeTime 3, after 1.5 s it is 2.25 / 9 * 0.05 = 0.0125. Elapsed time is summed from
        // timeSinceLevelLoad deltas.
        while(time < this.explodeTime)
        {
            float deviation = Mathf.Pow(time, 2) / Mathf.Pow(this.explodeTime, 2) * 0.05f;
            this.transform.position = origin + new Vector3(UnityEngine.Random.Range(-deviation, deviation), UnityEngine.Random.Range(-deviation, deviation), UnityEngine.Random.Range(-deviation, deviation));
            time += Time.timeSinceLevelLoad - lastFrameTime;
            lastFrameTime = Time.timeSinceLevelLoad;
            yield return new WaitForSeconds(0);
        }

        // Puts the bank back exactly at its start position before the tape is released.
        this.transform.position = origin;

        // SEND TAPE OUT

        this.tape.GetComponent<HoldableObject>().SetOverrideRespawnPosition(null, this.respawnPosition.position, this.respawnPosition.rotation, true);

        // The tape now respawns at this bank's respawnPosition; it is shown and thrown upward with
        // an impulse of tapeThrowForce.
        this.tape.gameObject.SetActive(true);

        this.tape.GetComponent<Rigidbody>().AddForce(Vector3.up * this.tapeThrowForce, ForceMode.Impulse);

        AudioManager.StopSFX(this.shakeSfx);

        AudioManager.PlaySFX(this.explodeSfx);

        // Env

        if(Singleton<PlayerInputController>.Instance.HeldObject == this)
        {
            // Drops the bank if the player holds it, since it is about to be deactivated.
            Singleton<PlayerInputController>.Instance.DropHeldObject(false, true);
        }

        // Detached so that, if it is a child, deactivating the bank does not also deactivate the
        // burst.
        this.particleSystem.transform.parent = null;
        this.particleSystem.Play();

        // No yield follows, so the achievement and save steps run in this same frame.
        this.gameObject.SetActive(false);

        // Achievement

        if(Singleton<DorvodorSteamworks>.Instance != null)
        {
            // Skipped when no Steamworks instance exists.
            Singleton<DorvodorSteamworks>.Instance.UnlockAchievement("PIGGY_ACHIEVEMENT_1_1");
        }


        // Save
        
        Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.CompletedPiggyBank, true);

        // Marks the current puzzle solved with tape index 0, records the puzzle at puzzleIndex by
        // name, then writes the save.
        Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.LastPuzzleWasPiggy, true);
        Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved = true;
        Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolvedTapeIndex = 0;
        Singleton<SaveManager>.Instance.Data.PreviousPuzzleSolvedTapeIndex = 0;
        Singleton<SaveManager>.Instance.Data.AddSolvedPuzzle(Singleton<PuzzleManager>.Instance.Puzzles[puzzleIndex].Name);

        Singleton<SaveManager>.Instance.Save(true);
    }

    /// <summary>
    /// When the bank is selected in the editor, draws the explodeProximity sphere and its six axis
    /// radii.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(this.transform.position, this.explodeProximity);
        Gizmos.DrawLine(this.transform.position, this.transform.position + (Vector3.up * this.explodeProximity));
        Gizmos.DrawLine(this.transform.position, this.transform.position + (Vector3.down * this.explodeProximity));
        Gizmos.DrawLine(this.transform.position, this.transform.position + (Vector3.left * this.explodeProximity));
        Gizmos.DrawLine(this.transform.position, this.transform.position + (Vector3.right * this.explodeProximity));
        Gizmos.DrawLine(this.transform.position, this.transform.position + (Vector3.forward * this.explodeProximity));
        Gizmos.DrawLine(this.transform.position, this.transform.position + (Vector3.back * this.explodeProximity));
    }
}
