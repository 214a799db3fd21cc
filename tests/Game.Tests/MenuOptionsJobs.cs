/*
 * Checks the options, graphics, input and subtitle screens of the pause menu. Each widget change
 * is expected to write its PlayerPrefs key and apply the setting at once. A scene start is
 * expected to apply every saved key. Tests seed PlayerPrefs or the machine culture before
 * GameScene, drive the widgets through their button methods or Engine.SetSlider, and read prefs,
 * engine settings and managers back. Out-of-range saved values are expected to log and fall back,
 * and the graphics screen applies its toggles only on the apply button.
 */
using FMOD.Studio;
using FMODUnity;
using I2.Loc;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class MenuOptionsJobs : MenuTest
{
    [Fact]
    public void VolumeSliderSavesAndSetsEveryVolume()
    {
        // The radio is built before the scene, so its event is already playing by the time the
        // volume changes.
        StudioEventEmitter radio = Radio();
        GameScene();
        EventInstance sfx = AudioManager.PlaySFX("event:/Ding", null);
        float heard = -1;
        System.Action<float> listener = v => heard = v;
        // The handler is removed before the assertions so that the static event keeps no handler
        // from this test.
        AudioManager.onVolumeChanged += listener;
        OpenOptions();

        Engine.SetSlider(Options.VolumeSlider.Slider.gameObject, 0.5f);
        // One decrease step takes the slider from 0.5 to 0.49, a step of 0.01.
        Options.VolumeSlider.Button_DecreaseSlider();
        AudioManager.onVolumeChanged -= listener;

        Assert.Equal(0.49f, PlayerPrefs.GetFloat("Volume"), 4);
        Assert.Equal(0.49f, AudioManager.Volume, 4);
        Assert.Equal(0.49f, heard, 4);
        // The video's audio is expected at 0.58 of the master volume: 0.49 × 0.58 ≈ 0.284.
        Assert.Equal(0.49f * 0.58f, VideoManager.Instance.VideoAudio.volume, 4);
        sfx.getVolume(out float sfxVolume);
        radio.EventInstance.getVolume(out float radioVolume);
        Assert.Equal((0.49f, 0.49f), (sfxVolume, radioVolume), new ToleranceComparer());
        // The value text shows the volume as a whole percentage.
        Assert.Equal("49", Options.VolumeSlider.SliderValueText.text);
    }

    [Fact]
    public void LanguageToggleSavesIndexSetsLanguageAndRaisesEvent()
    {
        PlayerPrefs.SetInt("Language", 99);
        GameScene();
        OpenOptions();
        // A saved index of 99 is logged as out of bounds, and the toggle starts at 0.
        Assert.True(Logged("Saved language is out of bounds"));
        Assert.Equal(0, Options.LanguageToggle.GetValueAsInt());
        int changed = 0;
        DorvodorLocalization.Instance.Event_OnLanguageChanged += () => changed++;

        // Decreasing from 0 wraps to the last index, 12, which is Turkish.
        Options.LanguageToggle.Button_DecreaseToggleValue();
        Assert.Equal(12, PlayerPrefs.GetInt("Language"));
        Assert.Equal("Turkish", LocalizationManager.CurrentLanguage);
        Assert.Equal(LocalizationManager.GetTranslation("UI/Turkish"), Options.LanguageToggle.ToggleText.text);
        Assert.Equal(1, changed);

        DorvodorLocalization.Instance.ChangeLanguage(13);
        // Index 13 is one past the last language. It is rejected with a log, the language stays
        // Turkish and the event does not fire again.
        Assert.True(Logged("New language index out of bounds!"));
        Assert.Equal(("Turkish", 1), (LocalizationManager.CurrentLanguage, changed));

        Options.LanguageToggle.Button_IncreaseToggleValue();
        Options.LanguageToggle.Button_IncreaseToggleValue();
        // Two increases go 12 → 0 → 1, wrapping through English to Portuguese (Brazil).
        Assert.Equal("Portuguese (Brazil)", LocalizationManager.CurrentLanguage);
        // The toggle shows the language's own name rather than its English name.
        Assert.Equal("Português (Brasil)", Options.LanguageToggle.ToggleText.text);
        Assert.False(Logged("Error getting translation with key 'UI/Portuguese ( Brazil)'"));
    }

    [Fact]
    public void FirstRunPicksTheLanguageOfTheMachinesCulture()
    {
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("pt-BR");
        GameScene();
        // With no saved language, the scene start picks index 1 from the pt-BR culture and saves
        // it.
        Assert.Equal(1, PlayerPrefs.GetInt("Language"));
        Assert.Equal("Portuguese (Brazil)", LocalizationManager.CurrentLanguage);

        PlayerPrefs.DeleteKey("Language");
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("zh-TW");
        OpenOptions();
        // With the key deleted, opening the options derives the language again. Here zh-TW gives
        // 11, for both the pref and the toggle.
        Assert.Equal((11, 11), (PlayerPrefs.GetInt("Language"), Options.LanguageToggle.GetValueAsInt()));
        Assert.Equal("Chinese (Traditional)", LocalizationManager.CurrentLanguage);
    }
}

public class MenuSettingsJobs : MenuTest
{
    /// <summary>
    /// Writes every setting key that is read at scene start. The int arguments let a test feed
    /// valid or out-of-range indices.
    /// </summary>
    static void Prefs(int language, int subtitles, int color, int vSync, int fps, int invert)
    {
        PlayerPrefs.SetFloat("Volume", 0.3f);
        PlayerPrefs.SetInt("Language", language);
        PlayerPrefs.SetInt("ToggleSubtitles", subtitles);
        PlayerPrefs.SetFloat("SubtitleSize", 1f);
        PlayerPrefs.SetInt("SubtitleColor", color);
        PlayerPrefs.SetInt("VSync", vSync);
        PlayerPrefs.SetInt("TargetFPS", fps);
        PlayerPrefs.SetFloat("Mouse Sensitivity", 0.8f);
        PlayerPrefs.SetInt("LookInvert", invert);
    }

    [Fact]
    public void SceneStartAppliesEverySavedSetting()
    {
        Prefs(6, 0, 2, 0, 2, 1);
        GameScene();
        SubtitleManager subtitles = SubtitleManager.Instance;
        TMPro.TextMeshProUGUI text = subtitles.GetComponent<TMPro.TextMeshProUGUI>();
        // Prefs(6, 0, 2, 0, 2, 1) means volume 0.3, French, subtitles off, colour 2, VSync index
        // 0, frame rate index 2 and look invert on.
        Assert.Equal((0.3f, "French"), (AudioManager.Volume, LocalizationManager.CurrentLanguage));
        Assert.Equal(0.3f * 0.58f, VideoManager.Instance.VideoAudio.volume, 4);
        Assert.False(subtitles.SubtitlesEnabledSetting);
        // Subtitle size 1 gives a maximum font size of 70, and colour 2 is black text with a white
        // outline.
        Assert.Equal((70f, Color.black, Color.white), (text.fontSizeMax, text.color, text.fontSharedMaterial.GetColor("_OutlineColor")));
        // VSync index 0 turns vsync off, and frame rate index 2 is 144.
        Assert.Equal((0, 144), (QualitySettings.vSyncCount, Application.targetFrameRate));
        Assert.Equal(0.8f, CursorManager.mouseSensitivity);
        Assert.True(PlayerInputController.Instance.InvertLook);

        // Engine.Reset drops the scene, so the data path is set again before the second start.
        Engine.Reset();
        Engine.PersistentDataPath = DataPath;
        Prefs(13, 2, 5, 2, 3, 2);
        GameScene();
        // Language 13 is out of range and falls back to English.
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
        Assert.True(SubtitleManager.Instance.SubtitlesEnabledSetting);
        Assert.Equal(Color.yellow, SubtitleManager.Instance.GetComponent<TMPro.TextMeshProUGUI>().color);
        // Subtitles 2 leaves subtitles on and colour 5 is yellow. VSync index 2 gives a count of
        // 1, and frame rate index 3 gives 60.
        Assert.Equal((1, 60), (QualitySettings.vSyncCount, Application.targetFrameRate));
        Assert.False(PlayerInputController.Instance.InvertLook);
        // Look invert 2 is treated as off and logged as out of range.
        Assert.True(Logged("Saved look invert is out of range!"));
    }

    [Fact]
    public void StartingTapeToggleWritesTheTapeIntoTheSave()
    {
        GameScene();
        OpenOptions();
        SaveData data = SaveManager.Instance.Data;

        Options.StartingTapeToggle.Button_IncreaseToggleValue();
        Assert.Equal(1, PlayerPrefs.GetInt("DebugTape"));
        // Tape 1 sets the current puzzle to its first episode, marks it solved and writes the save
        // file under DataPath at once.
        Assert.Equal(("Episode 1 - Oven Normal (Apple Pie)", true), (data.CurrentPuzzle, data.CurrentPuzzleSolved));
        Assert.Contains("Oven Normal (Apple Pie)", System.IO.File.ReadAllText(System.IO.Path.Combine(DataPath, "save.sav")));

        Options.StartingTapeToggle.Button_DecreaseToggleValue();
        // Tape 0 clears the puzzle and its solved flag.
        Assert.Equal(("", false), (data.CurrentPuzzle, data.CurrentPuzzleSolved));
        Options.StartingTapeToggle.Button_DecreaseToggleValue();
        // Decreasing from 0 wraps to the last tape, 8.
        Assert.Equal(8, PlayerPrefs.GetInt("DebugTape"));
        Assert.Equal("Episode 3b - Splice Mixtape", data.CurrentPuzzle);
    }

    [Fact]
    public void ResetToDefaultsAsksThenDeletesEveryPreference()
    {
        GameScene();
        OpenOptions();
        Options.LanguageToggle.Button_IncreaseToggleValue();
        Assert.True(PlayerPrefs.HasKey("Language"));

        Options.ResetToDefaults();
        ConfirmationWindow window = ConfirmationWindow.Instance;
        Assert.Equal("Are you sure you want to reset all settings?", window.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        // Opening the prompt alone deletes nothing.
        Assert.True(PlayerPrefs.HasKey("Language"));
        window.AcceptConfirmationButton();
        // Accepting deletes the keys, Volume included.
        Assert.False(PlayerPrefs.HasKey("Language") || PlayerPrefs.HasKey("Volume"));
    }
}

public class MenuScreenJobs : MenuTest
{
    [Fact]
    public void GraphicsApplySavesAndSetsOnlyWhatChangedAndCloseDiscards()
    {
        Screen.SetResolution(1920, 1080, false);
        PlayerPrefs.SetInt("Fullscreen", 0);
        PlayerPrefs.SetInt("QualityLevel", 9);
        PlayerPrefs.SetInt("TargetFPS", 7);
        GameScene();
        OpenOptions();
        Options.GraphicsButton();
        // A saved quality of 9 is out of range and is logged, so the toggle falls back to 5. The
        // saved frame rate of 7 falls back to index 1.
        Assert.True(Logged("Saved qualaty level is out of range"));
        Assert.Equal((5, 1, 0), (Graphics.QualatyLevel.GetValueAsInt(), Graphics.TargetFPS.GetValueAsInt(), Graphics.Fullscreen.GetValueAsInt()));

        Graphics.VSync.Button_IncreaseToggleValue();
        Graphics.Button_ApplyGraphicsSettings();
        // Increasing VSync from its start lands on 0. Apply saves that and turns vsync off, while
        // the unchanged window mode stays windowed.
        Assert.Equal((0, 0), (PlayerPrefs.GetInt("VSync"), QualitySettings.vSyncCount));
        Assert.False(Screen.fullScreen);
        Assert.Equal(0, PlayerPrefs.GetInt("Fullscreen"));

        Graphics.QualatyLevel.Button_DecreaseToggleValue();
        Graphics.TargetFPS.Button_IncreaseToggleValue();
        Graphics.Resolution.Button_DecreaseToggleValue();
        Graphics.Fullscreen.Button_IncreaseToggleValue();
        // Quality goes 5 → 4, frame rate 1 → 2, resolution down to index 2 and fullscreen on, all
        // applied in one call.
        Graphics.Button_ApplyGraphicsSettings();
        Assert.Equal((4, 4), (PlayerPrefs.GetInt("QualityLevel"), QualitySettings.GetQualityLevel()));
        Assert.Equal((2, 144), (PlayerPrefs.GetInt("TargetFPS"), Application.targetFrameRate));
        Assert.Equal((2, 1), (PlayerPrefs.GetInt("Resolution"), PlayerPrefs.GetInt("Fullscreen")));
        // Resolution index 2 is 1600 × 900.
        Assert.Equal((1600, 900, true), (Screen.width, Screen.height, Screen.fullScreen));

        Graphics.Fullscreen.Button_IncreaseToggleValue();
        Graphics.QualatyLevel.Button_IncreaseToggleValue();
        Graphics.Resolution.Button_IncreaseToggleValue();
        Graphics.GoToPreviousScreen();
        Options.GraphicsButton();
        // Leaving without applying discards the three changes: reopening shows the applied values
        // 4, 1 and 2.
        Assert.Equal((4, 1, 2), (Graphics.QualatyLevel.GetValueAsInt(), Graphics.Fullscreen.GetValueAsInt(), Graphics.Resolution.GetValueAsInt()));
        Graphics.VSync.Button_IncreaseToggleValue();
        Graphics.Button_ApplyGraphicsSettings();
        Assert.True(Screen.fullScreen);
        // A later apply that changes only VSync leaves fullscreen on and quality at 4.
        Assert.Equal(4, QualitySettings.GetQualityLevel());
    }

    [Fact]
    public void MouseSliderAndInvertToggleSaveAndApply()
    {
        PlayerPrefs.SetInt("LookInvert", 2);
        GameScene();
        OpenOptions();
        Options.InputButton();
        Engine.Frame();
        // A saved invert of 2 is shown as "Off".
        Assert.Equal("Off", InputOptions.LookInvertToggle.ToggleText.text);

        Engine.SetSlider(InputOptions.MouseSensitivitySlider.Slider.gameObject, 0.7f);
        InputOptions.LookInvertToggle.Button_IncreaseToggleValue();
        // The slider's value-changed listener, wired in GameScene, saves the sensitivity and
        // applies it to the cursor manager.
        Assert.Equal((0.7f, 0.7f), (PlayerPrefs.GetFloat("Mouse Sensitivity"), CursorManager.mouseSensitivity));
        Assert.Equal(1, PlayerPrefs.GetInt("LookInvert"));
        Assert.True(PlayerInputController.Instance.InvertLook);
    }

    [Fact]
    public void SubtitleTogglesAndSliderSaveAndRestyleSubtitles()
    {
        GameScene();
        OpenOptions();
        Options.SubtitlesButton();
        Engine.Frame();
        SubtitleManager manager = SubtitleManager.Instance;
        TMPro.TextMeshProUGUI text = manager.GetComponent<TMPro.TextMeshProUGUI>();

        Subtitles.EnableSubtitlesToggle.Button_IncreaseToggleValue();
        // One increase takes subtitles from on to 0, which saves and disables them.
        Assert.Equal(0, PlayerPrefs.GetInt("ToggleSubtitles"));
        Assert.False(manager.SubtitlesEnabledSetting);

        Subtitles.SubtitleColorToggle.Button_DecreaseToggleValue();
        // From the default colour, one decrease gives index 4: red text with a black outline.
        Assert.Equal((4, Color.red, Color.black), (PlayerPrefs.GetInt("SubtitleColor"), text.color, text.fontSharedMaterial.GetColor("_OutlineColor")));
        Subtitles.SubtitleColorToggle.Button_DecreaseToggleValue();
        Subtitles.SubtitleColorToggle.Button_DecreaseToggleValue();
        // Two more decreases give index 2: black text with a white outline.
        Assert.Equal((2, Color.black, Color.white), (PlayerPrefs.GetInt("SubtitleColor"), text.color, text.fontSharedMaterial.GetColor("_OutlineColor")));

        Engine.SetSlider(Subtitles.SubtitleSizeSlider.Slider.gameObject, 0.25f);
        // Size 0.25 gives a maximum font size of 40, against 70 at size 1.
        Assert.Equal((0.25f, 40f), (PlayerPrefs.GetFloat("SubtitleSize"), text.fontSizeMax));
        Assert.Equal("25", Subtitles.SubtitleSizeSlider.SliderValueText.text);
    }
}

class ToleranceComparer : System.Collections.Generic.IEqualityComparer<(float, float)>
{
    /// <summary>
    /// Each item must lie within 1e-4 of the matching item in the other pair.
    /// </summary>
    public bool Equals((float, float) a, (float, float) b) => Mathf.Abs(a.Item1 - b.Item1) < 1e-4f && Mathf.Abs(a.Item2 - b.Item2) < 1e-4f;
    /// <summary>
    /// A constant hash sends every pair on to Equals, which applies the tolerance.
    /// </summary>
    public int GetHashCode((float, float) v) => 0;
}
