/*
 * Drives the subtitle options: an on/off toggle, a size slider and a color toggle. Awake builds
 * the controls from PlayerPrefs and subscribes to their changes. SetSavedValues pushes the same
 * stored values to the SubtitleManager without using the controls. Each change handler writes its
 * key and saves at once. The color toggle index selects from subtitleColors.
 */
using TMPro;
using UnityEngine;

public class SubtitleScreen: MenuScreen, ILocalizationTermFinder
{
    public MenuToggle EnableSubtitlesToggle;
    public MenuSlider SubtitleSizeSlider;
    public MenuToggle SubtitleColorToggle;

    /// <summary>
    /// Entries must stay in the same order as ColorNames, because a toggle index built from those
    /// names is used directly as an index here.
    /// </summary>
    private Color[] subtitleColors = new Color[] { Color.yellow, Color.white, Color.black, Color.grey, Color.red };

    enum ColorNames
    {
        Yellow, White, Black, Grey, Red
    }

    /// <summary>
    /// Registers each color name as a UI term whose key and default text are the name, so the color
    /// toggle labels can be translated.
    /// </summary>
    public void AddLocalizationTerms()
    {
        string context = "UI";

        string[] colorNames = System.Enum.GetNames(typeof(ColorNames));

        for (int i = 0; i < colorNames.Length; i++)
        {
            DorvodorLocalization.AddLocalizationTerm(colorNames[i], context, colorNames[i]);
        }
    }

    public override void Awake()
    {
        base.Awake();

        // Stored as 0 or 1, with 1 (on) as the default. Any value above 1 is reset to 1.
        int toggleIndex = PlayerPrefs.GetInt("ToggleSubtitles", 1);
        if (toggleIndex > 1)
        {
            Debug.LogError("Saved subtitle toggle out of bounds, setting to default value...");
            toggleIndex = 1;
        }
        EnableSubtitlesToggle.InitalizeToggle(toggleIndex);
        EnableSubtitlesToggle.OnValueChanged += ToggleSubtitles;

        // The size defaults to 0.5 when nothing has been saved.
        SubtitleSizeSlider.InitalizeSlider(PlayerPrefs.GetFloat("SubtitleSize", .5f));

        SubtitleSizeSlider.Slider.onValueChanged.AddListener((value) => { SetSubtitleSize(); });

        int colorIndex = PlayerPrefs.GetInt("SubtitleColor", 0);

        string[] colorNames = System.Enum.GetNames(typeof(ColorNames));

        // With five names, a saved index of 5 or more falls back to 0 (Yellow).
        if (colorIndex >= colorNames.Length)
        {
            Debug.LogError("Saved subtitle color is out of bounds, setting to default value...");
            colorIndex = 0;
        }

        SubtitleColorToggle.InitalizeToggle(colorIndex, colorNames);
        SubtitleColorToggle.OnValueChanged += ToggleSubtitleColor;
    }

    public override void SetSavedValues()
    {
        base.SetSavedValues();

        int toggleIndex = PlayerPrefs.GetInt("ToggleSubtitles", 1);
        if (toggleIndex > 1)
        {
            Debug.LogError("Saved subtitle toggle out of bounds, setting to default value...");
            toggleIndex = 1;
        }
        // Convert.ToBoolean turns 0 into false and 1 into true.
        Singleton<SubtitleManager>.Instance.SubtitlesEnabledSetting = System.Convert.ToBoolean(toggleIndex);

        Singleton<SubtitleManager>.Instance.SetSubtitleSize(PlayerPrefs.GetFloat("SubtitleSize", .5f));

        int colorIndex = PlayerPrefs.GetInt("SubtitleColor", 0);
        // Here the bound is the color array length, which matches the name count as long as both
        // lists stay aligned.
        if (colorIndex >= subtitleColors.Length)
        {
            Debug.LogError("Saved subtitle color is out of bounds, setting to default value...");
            colorIndex = 0;
        }

        Singleton<SubtitleManager>.Instance.SetSubtitleColor(subtitleColors[colorIndex]);
    }

    void ToggleSubtitleColor()
    {
        PlayerPrefs.SetInt("SubtitleColor", SubtitleColorToggle.GetValueAsInt());
        // The toggle's index goes straight into subtitleColors.
        Singleton<SubtitleManager>.Instance.SetSubtitleColor(subtitleColors[SubtitleColorToggle.GetValueAsInt()]);
        PlayerPrefs.Save();
    }

    void ToggleSubtitles()
    {
        PlayerPrefs.SetInt("ToggleSubtitles", EnableSubtitlesToggle.GetValueAsInt());
        Singleton<SubtitleManager>.Instance.SubtitlesEnabledSetting = EnableSubtitlesToggle.GetValueAsBool();
        PlayerPrefs.Save();
    }

    void SetSubtitleSize()
    {
        PlayerPrefs.SetFloat("SubtitleSize", SubtitleSizeSlider.Slider.value);
        Singleton<SubtitleManager>.Instance.SetSubtitleSize(SubtitleSizeSlider.Slider.value);
        PlayerPrefs.Save();
    }
}
