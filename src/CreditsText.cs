/*
 * Keeps a credits line's text in step with the current language and the secret tape count, and
 * shows replacement text for censored lines. UpdateText runs on Start and on every language
 * change, and it uses the text present at Awake as its translation key.
 */
using TalmeRa.Dorvodor.FirstGame;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class CreditsText : MonoBehaviour
{
    public bool Censor = false;
    public bool TranslateCensorText = false;

    public string BirthdaySingerNumber;

    public int SecretTapesNeededToUncensor;
    public string CensorText;

    public TextMeshProUGUI TMPComponent;
    string defaultText;

    void Awake()
    {
        TMPComponent = GetComponent<TextMeshProUGUI>();
        defaultText = TMPComponent.text;
    }
    private void Start()
    {
        ScriptableObjectSingleton<DorvodorLocalization>.Instance.Event_OnLanguageChanged += UpdateText;
        UpdateText();
    }

    private void OnDestroy()
    {
        ScriptableObjectSingleton<DorvodorLocalization>.Instance.Event_OnLanguageChanged -= UpdateText;
    }

    /// <summary>
    /// Censored lines below the tape threshold show CensorText. If a birthday number is set, they
    /// show the translation instead, without the number swap.
    /// </summary>
    void UpdateText()
    {
        bool allowBirthdayNumber = false;
        if (Censor)
        {
            if (Singleton<SaveManager>.Instance.Data.GetInt(SaveVariables.SecretTapesUnlocked) < SecretTapesNeededToUncensor)
            {
                if(string.IsNullOrEmpty(BirthdaySingerNumber))
                {
                    TMPComponent.text = CensorText;
                }
                else
                {
                    TMPComponent.text = ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation("Credits", defaultText, true);
                }
            }
            else 
            {
                allowBirthdayNumber = true;
                TMPComponent.text = ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation("Credits", defaultText, true);
            }
        }
        else
        {
            allowBirthdayNumber = true;
            TMPComponent.text = ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation("Credits", defaultText, true);
        }

        // The first digit found becomes the search value, and Replace swaps every occurrence of
        // that digit. With BirthdaySingerNumber "7", "Track 3 of 3" becomes "Track 7 of 7".
        if(allowBirthdayNumber && !string.IsNullOrEmpty(BirthdaySingerNumber))
        {
            for (int i = 0; i < TMPComponent.text.Length; i++)
            {
                if(char.IsDigit(TMPComponent.text[i]))
                {
                    TMPComponent.text = TMPComponent.text.Replace(TMPComponent.text.Substring(i,1), BirthdaySingerNumber);
                    Debug.Log("Birthday Singer Secret: " + TMPComponent.text);
                    return;
                }
            }
        }
    }
}
