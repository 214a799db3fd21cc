/*
 * Runs the end credits. It blocks pausing, movement and interaction, then scrolls a tall rect from
 * below the view to above it while the credits music plays. Holding Interact speeds up the scroll
 * and sets a global audio parameter to match. Awake hides the first instance, and StartCredits
 * returns the scroll coroutine so the caller can wait on it.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using TalmeRa.Dorvodor.FirstGame;
using UnityEngine;
using UnityEngine.UI;


public class CreditsMenu : MenuSingleton<CreditsMenu>, ILocalizationTermFinder
{
    public float CreditsSpeed = 50f;
    public float CreditsFastSpeed = 500f;
    public float CreditsDelay = 1f;

    public AnimationClip CreditsAnim;
    public RectTransform CreditsRectTransform;

    public FMODUnity.EventReference CreditsMusic;

    public override void Awake()
    {
        base.Awake();
        
        if (InstanceAlreadyExists(true))
        {
            return;
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Registers each credit line's current text in the Credits localization table, using that text
    /// as both key and source.
    /// </summary>
    public void AddLocalizationTerms()
    {
        CreditsText[] credits = GetComponentsInChildren<CreditsText>();
        string tableName = "Credits";
        for (int i = 0; i < credits.Length; i++)
        {
            if (credits[i].TMPComponent == null)
            {
                credits[i].TMPComponent = credits[i].GetComponent<TMPro.TextMeshProUGUI>();
            }
            DorvodorLocalization.AddLocalizationTerm(credits[i].TMPComponent.text, tableName, credits[i].TMPComponent.text, false);
        }
    }

    public void Anim_CloseCreditsMenu()
    {
        gameObject.SetActive(false);
    }

    public Coroutine StartCredits()
    {
        return StartCoroutine(CreditsRoutine());
    }

    IEnumerator CreditsRoutine()
    {

        Singleton<MenuManager>.Instance.CanPause = false;
        Singleton<PlayerInputController>.Instance.ToggleMovement(false);
        Singleton<PlayerInputController>.Instance.ToggleInteract(false);
        LayoutRebuilder.ForceRebuildLayoutImmediate(CreditsRectTransform);
        // Places the rect's center half its height below the anchor, so a height of 4000 starts at
        // y = -2000 and scrolls to +2000.
        CreditsRectTransform.anchoredPosition = new Vector2(CreditsRectTransform.anchoredPosition.x, -(CreditsRectTransform.sizeDelta.y / 2f));

        AudioManager.SetGlobalParamater("credit speed", 0f);
        AudioManager.PlaySFX(CreditsMusic, null, null);
        yield return new WaitForSeconds(CreditsDelay);
        Vector2 targetPos = new Vector2(CreditsRectTransform.anchoredPosition.x, CreditsRectTransform.sizeDelta.y / 2f);

        // MoveTowards lands exactly on the target, so this loop ends. At 50 units per second a
        // 4000-tall list takes 80 s, and at 500 it takes about 8 s. Unscaled time keeps it moving
        // even when the time scale is zero.
        while (CreditsRectTransform.anchoredPosition != targetPos)
        {
            yield return null;
            float speed = 0;
            if(Singleton<PlayerInputController>.Instance.RewiredPlayer.GetButton(RewiredConsts.Action.Interact))
            {
                speed = CreditsFastSpeed;
                AudioManager.SetGlobalParamater("credit speed", 1f);
            }
            else 
            {
                speed = CreditsSpeed;
                AudioManager.SetGlobalParamater("credit speed", 0f);
            }
            CreditsRectTransform.anchoredPosition = Vector2.MoveTowards(CreditsRectTransform.anchoredPosition, targetPos, Time.unscaledDeltaTime * speed);
        }
    }
}
