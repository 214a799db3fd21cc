/*
 * Wraps the I2 Localization manager in a ScriptableObject singleton asset. It reads and switches
 * the current language, looks up translations by "category/term" keys, and adds or replaces terms
 * in the first language source while the game is playing. Language switches go through
 * ChangeLanguage, which sets the manager's current language and then raises
 * Event_OnLanguageChanged so listeners can refresh. SetDefaultLanguage picks an index from the OS
 * culture and stores it in PlayerPrefs. GetLocalizedMaterials pairs a renderer's material slots
 * with entries of localizedMaterials, matching by reference or by name.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

[CreateAssetMenu(fileName = "DorvodorLocalization", menuName = "Dorvodor/DorvodorLocalization", order = 1)]
public class DorvodorLocalization : ScriptableObjectSingleton<DorvodorLocalization>
{
	private const string menuPath = "Dorvodor/Localization/";

	/// <summary>
	/// Searched in list order by GetLocalizedMaterials; the first entry that matches a material
	/// slot wins.
	/// </summary>
	public List<LocalizedMaterial> localizedMaterials = new List<LocalizedMaterial>();

	[HideInInspector] public string[] ignoreTapeScenePaths;

	[HideInInspector] public string[] ignoreSubtitlesPaths;

    [HideInInspector]
	public string tapeScenesFolder = "Assets/Data/TapeScenes";

    [HideInInspector]
    public string subtitlesFolder = "Assets/Subtitles";

    /// <summary>
    /// Language display name from the manager, the same strings listed by AllLanguages and compared
    /// in IsUsingAsianLanguage.
    /// </summary>
    public static string CurrentLanguage => LocalizationManager.CurrentLanguage;

    /// <summary>
    /// Calls the manager on every access, so GetLanguageIndex queries it twice per loop step.
    /// </summary>
    public static List<string> AllLanguages => LocalizationManager.GetAllLanguages();

    /// <summary>
    /// Terms are stored as "category/term" in the first language source, with text written at
    /// language index 0. With dummy set, nothing is stored and the "term : category : text" line is
    /// only logged; otherwise the call refuses to run outside Play mode.
    /// </summary>
    public static void AddLocalizationTerm(string term, string category, string text, bool dummy = false)
    {
        string word = term + " : " + category + " : " + text;
        if (dummy)
        {
            word += " (dummy)";
            Debug.Log(word);
        }
        else
        {
            if (!Application.isPlaying)
            {
                Debug.Log("Can only add localization terms during runtime (while application is playing)\nSimply press Play and try again!");
                return;
            }
            string fullTerm = category + "/" + term;
            if (!LocalizationManager.Sources[0].ContainsTerm(fullTerm))
            {
                Debug.Log("ADDING NEW LOCALIZATION TERM: \"" + term + "\" in Category: \"" + category + "\"\n" + word);
                LocalizationManager.Sources[0].AddTerm(fullTerm).SetTranslation(0, text);
            }
            else
            {
                // Both sides are trimmed before comparing, so a whitespace-only change counts as
                // no change: " Hello" and "Hello" are equal and the term is left alone.
                text = text.Trim();
                string oldText = ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation(category, term).Trim();
                if (!string.Equals(oldText, text))
                {
                    word = word + "\nOld text: \"" + oldText + "\"\nNew text: \"" + text + "\"";
                    Debug.Log("UPDATING EXISTING LOCALIZATION TERM: " + term + " in Category: " + category + "\n" + word);
                    // An existing term is replaced by removing it and adding it again, then
                    // writing the new text at index 0.
                    LocalizationManager.Sources[0].RemoveTerm(fullTerm);
                    LocalizationManager.Sources[0].AddTerm(fullTerm).SetTranslation(0, text);
                }
                Debug.LogWarning("Localization term: " + term + " already exists! Skipping...");
            }
        }
    }

    public void SetDefaultLanguage()
    {
        List<string> allLanguagesCode = LocalizationManager.GetAllLanguagesCode();
        // The culture's two-letter language name matches a code or a code's region form, such as
        // "pt" and pt-BR. Chinese also needs the full name, such as zh-CN against zh-TW, since both
        // share "zh". With no match (the invariant culture's "iv", say), index 0 is used.
        string languageName = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

        int languageIndex = 0;
        for (int i = 0; i < allLanguagesCode.Count; i++)
        {
            // A code matches on the exact two-letter name or on that name plus a region suffix.
            // For example, culture "de-AT" gives "de", which accepts "de" or "de-DE", whichever is
            // listed first.
            if (allLanguagesCode[i] != languageName && !allLanguagesCode[i].StartsWith(languageName + "-"))
            {
                continue;
            }
            if(languageName != "zh" || allLanguagesCode[i] == System.Globalization.CultureInfo.CurrentCulture.Name)
            {
                Debug.Log("Using " + allLanguagesCode[i] + " as default");
                languageIndex = i;
                break;
            }
        }
        ChangeLanguage(languageIndex);
        // The chosen index is stored under "Language" and saved at once; ChangeLanguage itself
        // stores nothing.
        PlayerPrefs.SetInt("Language", languageIndex);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Indexes the same GetAllLanguages order that GetLanguageIndex and SetDefaultLanguage use. An
    /// index at or past the language count logs an error and leaves the language unchanged.
    /// Listeners run only after the new language is set.
    /// </summary>
    public void ChangeLanguage(int newLanguageIndex)
    {
        List<string> allLanguages = LocalizationManager.GetAllLanguages();
        if (newLanguageIndex >= allLanguages.Count)
        {
            Debug.LogError("New language index out of bounds!");
            return;
        }
        LocalizationManager.CurrentLanguage = LocalizationManager.GetAllLanguages()[newLanguageIndex];
        if (Event_OnLanguageChanged != null)
        {
            Event_OnLanguageChanged();
        }
    }

    /// <summary>
    /// Looks up "category/key". When the manager returns null, the bare key is returned instead, so
    /// GetTranslation("UI", "Start") yields "Start" if "UI/Start" is missing. The flag only
    /// controls the warning; nothing is thrown.
    /// </summary>
    public string GetTranslation(string category, string key, bool throwErrorIfKeyNotFound = true)
    {
        string fullTerm = category + "/" + key;
        string translation = LocalizationManager.GetTranslation(fullTerm, true, 0, true);
        if (translation == null)
        {
            if (throwErrorIfKeyNotFound)
            {
                Debug.LogWarning("Error getting translation with key '" + fullTerm + "'!");
            }
            translation = key;
        }
        return translation;
    }

    /// <summary>
    /// Compares display names, so the result is true only for the exact names Japanese, Chinese,
    /// Chinese (Traditional) and Korean.
    /// </summary>
    public bool IsUsingAsianLanguage()
    {
        if (CurrentLanguage != "Japanese" && CurrentLanguage != "Chinese" && CurrentLanguage != "Chinese (Traditional)")
        {
            return CurrentLanguage == "Korean";
        }
        return true;
    }

    public int GetCurrentLanguageIndex()
    {
        return GetLanguageIndex(CurrentLanguage);
    }

    /// <summary>
    /// Returns the position in AllLanguages, or -1 when the name isn't listed.
    /// </summary>
    public int GetLanguageIndex(string language)
    {
        for (int i = 0; i < AllLanguages.Count; i++)
        {
            if (AllLanguages[i] == language)
            {
                return i;
            }
        }
        return -1;
    }


    /// <summary>
    /// Maps each material slot index of the renderer to the first localizedMaterials entry whose
    /// TargetMaterial is the same object or has the same cleaned name. Slots with no match get no
    /// key, so the result can be empty.
    /// </summary>
    public Dictionary<int, LocalizedMaterial> GetLocalizedMaterials(MeshRenderer meshRenderer)
    {
        Dictionary<int, LocalizedMaterial> dictionary = new Dictionary<int, LocalizedMaterial>();
        for (int i = 0; i < meshRenderer.sharedMaterials.Length; i++)
        {
            for(int j = 0; j < localizedMaterials.Count; j ++)
			{
				if(meshRenderer.sharedMaterials[i] == null)
				{
                    Debug.LogError("Material is null", meshRenderer.gameObject);
                    continue;
                }

                LocalizedMaterial localizedMaterial = localizedMaterials[j];
                // A runtime copy named "Sign (Instance)" becomes "Sign", so it still matches a
                // target named "Sign".
                string name = meshRenderer.sharedMaterials[i].name.Replace("(Instance)", "").Replace("(Clone)", "").Trim();

                if (meshRenderer.sharedMaterials[i] == localizedMaterial.TargetMaterial || name == localizedMaterial.TargetMaterial.name)
                {
                    dictionary.Add(i, localizedMaterial);
                    // The break keeps a slot from being added twice, which Dictionary.Add would
                    // reject with an exception.
                    break;
                }
			}
		}
        return dictionary;
    }

    public delegate void OnLanguageChangedEventHandler();

    /// <summary>
    /// Raised by ChangeLanguage after each successful language switch.
    /// </summary>
    public event OnLanguageChangedEventHandler Event_OnLanguageChanged;
}
