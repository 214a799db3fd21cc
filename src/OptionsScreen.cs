/*
 * Drives the options screen: a volume slider, a language toggle and a starting-tape toggle. Awake
 * builds each control from PlayerPrefs, clamping bad indices to 0, and subscribes to changes.
 * SetSavedValues applies the same stored values to audio and localization without touching the
 * controls. Every change handler writes its PlayerPrefs key and calls Save at once, so settings
 * persist without a separate apply step. The other buttons only switch the parent menu to sibling
 * screens.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;

public class OptionsScreen : MenuScreen, ILocalizationTermFinder
{
    public MenuSlider VolumeSlider;
    public MenuToggle LanguageToggle;
    public MenuToggle StartingTapeToggle;

    public MenuButton[] Buttons;

    /// <summary>
    /// Order matters: the toggle index is stored under "DebugTape" and cast back to this enum in
    /// ToggleStartingTape, and the names become the toggle labels.
    /// </summary>
    public enum StartingTape
    {
        Episode1, Episode2a, Episode2b, Episode3a, Episode3b, Episode4a, Episode4b, Episode5, Episode6
    }

    /// <summary>
    /// Registers each language name as a UI term whose key and default text are the name itself, so
    /// the language toggle labels can be translated.
    /// </summary>
    public void AddLocalizationTerms()
    {
        string context = "UI";

        string[] languages = I2.Loc.LocalizationManager.GetAllLanguages().ToArray();

        for (int i = 0; i < languages.Length; i++)
        {
            DorvodorLocalization.AddLocalizationTerm(languages[i], context, languages[i]);
        }
    }

    public override void Awake()
    {
        base.Awake();

        // A volume of 1 is used when nothing has been saved yet.
        VolumeSlider.InitalizeSlider(PlayerPrefs.GetFloat("Volume", 1));

        // The listener ignores the value it is passed and SetVolume reads the slider directly, so
        // both paths store the same number.
        VolumeSlider.Slider.onValueChanged.AddListener((value) => { SetVolume(); });

        // On a first run the localization asset picks a default language before the saved index is
        // read below.
        if (!PlayerPrefs.HasKey("Language"))
        {
            ScriptableObjectSingleton<DorvodorLocalization>.Instance.SetDefaultLanguage();
        }

        int languageIndex = PlayerPrefs.GetInt("Language", 0);
        string[] languages = I2.Loc.LocalizationManager.GetAllLanguages().ToArray();
        // Only the upper bound is checked. With three languages, a saved index of 5 falls back to
        // 0.
        if (languageIndex >= languages.Length)
        {
            Debug.LogError("Saved language is out of bounds, setting to default...");
            languageIndex = 0;
        }
        LanguageToggle.InitalizeToggle(languageIndex, languages);

        LanguageToggle.OnValueChanged += ToggleLanguage;

        // Demo builds hide the language toggle, but SetSavedValues still applies any stored
        // language.
        if (BuildManager.isDemo)
            LanguageToggle.gameObject.SetActive(false);

        int tapeIndex = PlayerPrefs.GetInt("DebugTape", 0);
        string[] tapeNames = System.Enum.GetNames(typeof(StartingTape));
        // There are nine tape names, so any saved index of 9 or more resets to Episode1.
        if (tapeIndex >= tapeNames.Length)
        {
            Debug.LogError("Saved debug tape is out of bounds, setting to default...");
            tapeIndex = 0;
        }
        StartingTapeToggle.InitalizeToggle(tapeIndex, tapeNames);
        StartingTapeToggle.OnValueChanged += ToggleStartingTape;
    }

    /// <summary>
    /// Applies stored settings to the running systems without using the controls. It repeats the
    /// missing-language and bounds handling from Awake so both paths agree on the index.
    /// </summary>
    public override void SetSavedValues()
    {
        base.SetSavedValues();

        AudioManager.SetVolume(PlayerPrefs.GetFloat("Volume", 1));

        if (!PlayerPrefs.HasKey("Language"))
        {
            ScriptableObjectSingleton<DorvodorLocalization>.Instance.SetDefaultLanguage();
        }

        int languageIndex = PlayerPrefs.GetInt("Language", 0);
        string[] values = I2.Loc.LocalizationManager.GetAllLanguages().ToArray();
        if (languageIndex >= values.Length)
        {
            Debug.LogError("Saved language is out of bounds, setting to default...");
            languageIndex = 0;
        }

        I2.Loc.LocalizationManager.CurrentLanguage = I2.Loc.LocalizationManager.GetAllLanguages()[languageIndex];
    }

    void ToggleStartingTape()
    {
        // The tape index is saved first, then the save data is rewritten and saved separately
        // below.
        PlayerPrefs.SetInt("DebugTape", StartingTapeToggle.GetValueAsInt());
        PlayerPrefs.Save();

        // Setup tapes
        switch ((StartingTape)StartingTapeToggle.GetValueAsInt())
        {
            // Episode1 clears the current puzzle and marks it unsolved. Every other tape names a
            // puzzle and marks it solved.
            case StartingTape.Episode1:
                Singleton<SaveManager>.Instance.Data.CurrentPuzzle = "";
                Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved = false;
                break;
            case StartingTape.Episode2a:
                Singleton<SaveManager>.Instance.Data.CurrentPuzzle = "Episode 1 - Oven Normal (Apple Pie)";
                Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved = true;
                break;
            case StartingTape.Episode2b:
                Singleton<SaveManager>.Instance.Data.CurrentPuzzle = "Episode 1 - Oven Fire (Meat Pie)";
                Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved = true;
                break;
            case StartingTape.Episode3a:
                Singleton<SaveManager>.Instance.Data.CurrentPuzzle = "Episode 2a - Piano";
                Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved = true;
                break;
            case StartingTape.Episode3b:
                Singleton<SaveManager>.Instance.Data.CurrentPuzzle = "Episode 2a - Birthday Cake";
                Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved = true;
                break;
            case StartingTape.Episode4a:
                Singleton<SaveManager>.Instance.Data.CurrentPuzzle = "Episode 3a - Clocks";
                Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved = true;
                break;
            case StartingTape.Episode4b:
                Singleton<SaveManager>.Instance.Data.CurrentPuzzle = "Episode 5 - SeeNSay";
                Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved = true;
                break;
            case StartingTape.Episode5:
                Singleton<SaveManager>.Instance.Data.CurrentPuzzle = "Episode 2b - Jumbo Coloring Book";
                Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved = true;
                break;
            case StartingTape.Episode6:
                Singleton<SaveManager>.Instance.Data.CurrentPuzzle = "Episode 3b - Splice Mixtape";
                Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved = true;
                break;
        }

        Singleton<SaveManager>.Instance.Save();
    }

    public void ResetToDefaults()
    {
        // On confirmation every PlayerPrefs key is deleted, not just the ones this screen uses.
        Singleton<ConfirmationWindow>.Instance.OpenConfirmationWindow("Are you sure you want to reset all settings?", ResetConfirmation);
    }

    private void ResetConfirmation()
    {
        PlayerPrefs.DeleteAll();
    }

    public void SetVolume()
    {
        PlayerPrefs.SetFloat("Volume", VolumeSlider.Slider.value);
        AudioManager.SetVolume(VolumeSlider.Slider.value);
        PlayerPrefs.Save();
    }

    private void ToggleLanguage()
    {
        // The same toggle index is both stored and handed to ChangeLanguage, so the stored value
        // and the active language match.
        PlayerPrefs.SetInt("Language", LanguageToggle.GetValueAsInt());
        ScriptableObjectSingleton<DorvodorLocalization>.Instance.ChangeLanguage(LanguageToggle.GetValueAsInt());

        // Only the volume slider and the controls listed in Buttons get UpdateText here to show
        // the new language.
        VolumeSlider.UpdateText();
        for (int i = 0; i < Buttons.Length; i++)
        {
            Buttons[i].UpdateText();
        }

        PlayerPrefs.Save();
    }

    public void GraphicsButton()
    {
        ParentMenu.ShowMenuScreen<GraphicsScreen>();
    }

    public void SubtitlesButton()
    {
        ParentMenu.ShowMenuScreen<SubtitleScreen>();
    }

    public void InputButton()
    {
        ParentMenu.ShowMenuScreen<InputScreen>();
    }
}
