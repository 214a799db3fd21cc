/*
 * Opens the drawer once every key lock is unlocked, then plays the ending: it saves the bad ending
 * flag, fades to black and runs the credits before looping the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TalmeRa.Dorvodor.SecondGame;


public class SecretDrawer : Resettable
{
	public List<KeyLock> locks = new List<KeyLock>();

	public GameObject cover;
	public FMODUnity.EventReference openDrawerSfx;

	public override bool Initialize()
    {
		if(!base.Initialize())
        {
            return false;
        }
        for(int i = 0 ; i < this.locks.Count ; i++)
        {
            this.locks[i].onUnlock += UnlockKeyLock;
        }

        return true;
	}

    /// <summary>
    /// Runs on each lock's unlock and rescans the whole list, so the locks may open in any order;
    /// the first lock still locked ends the scan.
    /// </summary>
    public void UnlockKeyLock()
    {
        bool allLocksUnlocked = true;

        for(int i = 0; i < this.locks.Count; i++)
        {
            if(this.locks[i].unlocked == false)
            {
                allLocksUnlocked = false;
                break;
            }
        }

        if(allLocksUnlocked == true)
        {
            this.cover.gameObject.SetActive(false);
            this.Complete();
		}
    }

    public void Complete()
    {
        StartCoroutine(CompleteWithCredits());
    }

    /// <summary>
    /// The flag is saved before the two-second fade and the credits, each awaited in turn, and Loop
    /// runs only after the credits finish.
    /// </summary>
    IEnumerator CompleteWithCredits()
    {
        Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.BadEndingObtained, true);

        Singleton<GameManager>.Instance.StopLibraryAmbience();

        yield return Singleton<PlayerCamera>.Instance.Fade(fadeIn: false, time: 2, fadeColor: Color.black);

        MenuSingleton<CreditsMenu>.Instance.gameObject.SetActive(true);

        yield return MenuSingleton<CreditsMenu>.Instance.StartCredits();

        Singleton<GameManager>.Instance.Loop(false, false);

        Debug.Log("Bunker ending obtained. Reload scene");
	}
}
