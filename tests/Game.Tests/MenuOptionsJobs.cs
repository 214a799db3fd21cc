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
        StudioEventEmitter radio = Live(On<StudioEventEmitter>(null, "Radio", e =>
        {
            e.EventReference = RuntimeManager.PathToEventReference("event:/Radio");
            e.PlayEvent = EmitterGameEvent.ObjectStart;
        }));
        GameScene();
        EventInstance sfx = AudioManager.PlaySFX("event:/Ding", null);
        float heard = -1;
        System.Action<float> listener = v => heard = v;
        AudioManager.onVolumeChanged += listener;
        OpenOptions();

        Engine.SetSlider(Options.VolumeSlider.Slider.gameObject, 0.5f);
        Options.VolumeSlider.Button_DecreaseSlider();
        AudioManager.onVolumeChanged -= listener;

        Assert.Equal(0.49f, PlayerPrefs.GetFloat("Volume"), 4);
        Assert.Equal(0.49f, AudioManager.Volume, 4);
        Assert.Equal(0.49f, heard, 4);
        Assert.Equal(0.49f * 0.58f, VideoManager.Instance.VideoAudio.volume, 4);
        sfx.getVolume(out float sfxVolume);
        radio.EventInstance.getVolume(out float radioVolume);
        Assert.Equal((0.49f, 0.49f), (sfxVolume, radioVolume), new ToleranceComparer());
        Assert.Equal("49", Options.VolumeSlider.SliderValueText.text);
    }

    [Fact]
    public void LanguageToggleSavesIndexSetsLanguageAndRaisesEvent()
    {
        PlayerPrefs.SetInt("Language", 99);
        GameScene();
        OpenOptions();
        Assert.True(Logged("Saved language is out of bounds"));
        Assert.Equal(0, Options.LanguageToggle.GetValueAsInt());
        int changed = 0;
        DorvodorLocalization.Instance.Event_OnLanguageChanged += () => changed++;

        Options.LanguageToggle.Button_DecreaseToggleValue();
        Assert.Equal(12, PlayerPrefs.GetInt("Language"));
        Assert.Equal("Turkish", LocalizationManager.CurrentLanguage);
        Assert.Equal(LocalizationManager.GetTranslation("UI/Turkish"), Options.LanguageToggle.ToggleText.text);
        Assert.Equal(1, changed);

        DorvodorLocalization.Instance.ChangeLanguage(13);
        Assert.True(Logged("New language index out of bounds!"));
        Assert.Equal(("Turkish", 1), (LocalizationManager.CurrentLanguage, changed));
    }

    [Fact]
    public void FirstRunPicksTheLanguageOfTheMachinesCulture()
    {
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("pt-BR");
        GameScene();
        Assert.Equal(1, PlayerPrefs.GetInt("Language"));
        Assert.Equal("Portuguese (Brazil)", LocalizationManager.CurrentLanguage);

        PlayerPrefs.DeleteKey("Language");
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("zh-TW");
        OpenOptions();
        Assert.Equal((11, 11), (PlayerPrefs.GetInt("Language"), Options.LanguageToggle.GetValueAsInt()));
        Assert.Equal("Chinese (Traditional)", LocalizationManager.CurrentLanguage);
    }
}

class ToleranceComparer : System.Collections.Generic.IEqualityComparer<(float, float)>
{
    public bool Equals((float, float) a, (float, float) b) => Mathf.Abs(a.Item1 - b.Item1) < 1e-4f && Mathf.Abs(a.Item2 - b.Item2) < 1e-4f;
    public int GetHashCode((float, float) v) => 0;
}
