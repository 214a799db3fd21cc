/*
 * Fades a credits panel in when the screen is shown. It picks either the full credits or a
 * redacted set, based on how many secret tapes the save data reports as unlocked.
 */
using System.Collections;
using TalmeRa.Dorvodor.FirstGame;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CreditsScreen : MenuScreen
{
    public int SecretTapeCredits;

    public GameObject NormalCredits;
    public GameObject RedactedCredits;

    public float CreditFadeTime = 0.5f;

    Image[] images;
    TextMeshProUGUI[] text;


    public override void Awake()
    {
        base.Awake();
        if (NormalCredits == null)
        {
            Debug.LogError("Credits not set on CreditsScreen " + gameObject.name, gameObject);
        }

        images = NormalCredits.GetComponentsInChildren<Image>();
        text = NormalCredits.GetComponentsInChildren<TextMeshProUGUI>();

        // A value of zero or less means no tapes are needed, so the normal credits are used.
        if (SecretTapeCredits > 0)
        {
            if (Singleton<SaveManager>.Instance.Data.GetInt(SaveVariables.SecretTapesUnlocked) < SecretTapeCredits)
            {
                images = RedactedCredits.GetComponentsInChildren<Image>();
                text = RedactedCredits.GetComponentsInChildren<TextMeshProUGUI>();
            }
        }

    }

    public override void ShowScreen()
    {
        base.ShowScreen();
        StartCoroutine(FadeCreditsRoutine(false));
    }


    /// <summary>
    /// Passing true goes from opaque to transparent, and false goes the other way. Every image and
    /// text is first snapped to the start color.
    /// </summary>
    public IEnumerator FadeCreditsRoutine(bool fadeIn)
    {
        float percentage = 0;

        Color targetColor;
        Color startColor;

        if (fadeIn)
        {
            targetColor = new Color(1, 1, 1, 0);
            startColor = new Color(1, 1, 1, 1);
        }
        else 
        {
            targetColor = new Color(1, 1, 1, 1);
            startColor = new Color(1, 1, 1, 0);
        }

        foreach (var item in images)
        {
            item.color = startColor;
        }

        foreach (var item in text)
        {
            item.color = startColor;
        }

        Color currentColor = startColor;
        while (currentColor != targetColor)
        {
            yield return null;
            // Color.Lerp clamps the fraction at 1, so the color reaches the target exactly and the
            // loop ends after about CreditFadeTime seconds of unscaled time.
            percentage += Time.unscaledDeltaTime / CreditFadeTime;

            currentColor = Color.Lerp(startColor, targetColor, percentage);

            foreach (var item in images)
            {
                item.color = currentColor;
            }

            foreach (var item in text)
            {
                item.color = currentColor;
            }
        }

    }

}
