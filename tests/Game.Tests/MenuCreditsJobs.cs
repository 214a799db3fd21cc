/*
 * Drives the credits roll, the per-line credit text and the credits screen through Engine frames,
 * and checks what the player sees and hears. The roll test builds a CreditsMenu inside the game
 * scene. The line test builds a hierarchy of CreditsText lines beside a SaveManager and the
 * localization. The screen test builds a Menu that holds a CreditsScreen. Save variables and the
 * language are set before each object goes live, because the tests expect the text and the credit
 * set to be chosen from them.
 */
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class MenuCreditsJobs : MenuTest
{
    [Fact]
    public void CreditsScrollUnscaledPlayMusicAndSpeedUpWhileInteractHeld()
    {
        GameScene();
        // Starting the FMOD parameter at 0 lets the final assertion of 1 show that holding
        // interact raised it.
        RuntimeManager.StudioSystem.setParameterByName("credit speed", 0f);
        CreditsMenu credits = Live(On<CreditsMenu>(null, "Credits", c =>
        {
            c.CreditsRectTransform = On<RectTransform>(c.transform, "Roll", r => r.sizeDelta = new Vector2(0, 200));
            c.CreditsMusic = RuntimeManager.PathToEventReference("event:/Music/Credits");
        }));
        PlayerInputController.Instance.ToggleMovement(true);
        PlayerInputController.Instance.ToggleInteract(true);

        credits.gameObject.SetActive(true);
        credits.StartCredits();
        Assert.False(Menus.CanPause);
        Assert.False(PlayerInputController.Instance.movementEnabled || PlayerInputController.Instance.interactEnabled);
        // A roll 200 high is expected to start at −100, half its height below its anchor.
        Assert.Equal(-100f, credits.CreditsRectTransform.anchoredPosition.y);
        Assert.True(AudioManager.IsPlaying(credits.CreditsMusic));

        Engine.Run(1.05f);
        // Zeroing the time scale for the second second checks that the scroll keeps moving on
        // unscaled time. Over about two seconds the roll rises some 51 to 54 units from −100.
        Time.timeScale = 0f;
        Engine.Run(1f);
        Assert.InRange(credits.CreditsRectTransform.anchoredPosition.y, -49f, -46f);

        Engine.PressMouse(0);
        Engine.Run(0.4f);
        RuntimeManager.StudioSystem.getParameterByName("credit speed", out float speed);
        // Holding the mouse button counts as interact. It sets the speed parameter to 1, and
        // within 0.4 seconds the roll reaches +100, the mirror of its start.
        Assert.Equal((1f, 100f), (speed, credits.CreditsRectTransform.anchoredPosition.y));
    }

    [Fact]
    public void CreditLinesTranslateCensorAndTakeTheBirthdayNumber()
    {
        Live(On<SaveManager>(null, "SaveManager", s => s.AutoSaveIcon = On<Image>(s.transform, "AutoSaveIcon")));
        I2.Loc.LocalizationManager.Sources[0].AddTerm("Credits/Music").SetTranslation(6, "Musique");
        DorvodorLocalization.Instance.ChangeLanguage(6);
        Transform roll = On<Transform>(null, "Roll");
        TextMeshProUGUI music = Text(roll, "Music", "Music");
        music.gameObject.AddComponent<CreditsText>();
        TextMeshProUGUI secret = Text(roll, "Secret", "Secret Singer");
        secret.gameObject.AddComponent<CreditsText>().Censor = true;
        TextMeshProUGUI call = Text(roll, "Call", "Call 5 now");
        CreditsText birthday = call.gameObject.AddComponent<CreditsText>();
        // Every line needs two secret tapes and shares one censor text. The birthday line is
        // marked censored along with the secret one.
        foreach (CreditsText line in roll.GetComponentsInChildren<CreditsText>(true))
            (line.SecretTapesNeededToUncensor, line.CensorText, line.Censor) = (2, "[REDACTED]", line.Censor || line == birthday);
        birthday.BirthdaySingerNumber = "42";
        Live(roll);
        Engine.Frame();
        // With no tapes unlocked, the French term replaces "Music" and the censored line shows the
        // censor text. The birthday line keeps its authored text.
        Assert.Equal(("Musique", "[REDACTED]", "Call 5 now"), (music.text, secret.text, call.text));

        SaveManager.Instance.Data.SetVariable("SecretTapesUnlocked", 2);
        // Unlocking exactly the two tapes needed and then changing language refreshes the lines
        // within that call, with no frame between. The secret line is uncensored and the birthday
        // line's 5 becomes 42.
        DorvodorLocalization.Instance.ChangeLanguage(0);
        Assert.Equal(("Music", "Secret Singer", "Call 42 now"), (music.text, secret.text, call.text));

        Object.Destroy(roll.gameObject);
        Engine.Frame();
        DorvodorLocalization.Instance.ChangeLanguage(6);
        // Once its line is destroyed, a language change no longer rewrites the text.
        Assert.Equal("Music", music.text);
    }

    [Fact]
    public void CreditsScreenFadesInTheSetItChoseFromTheSecretTapes()
    {
        Live(On<SaveManager>(null, "SaveManager", s => s.AutoSaveIcon = On<Image>(s.transform, "AutoSaveIcon")));
        SaveManager.Instance.Data.SetVariable("SecretTapesUnlocked", 1);
        CreditsScreen screen = null;
        Menu menu = Live(On<Menu>(null, "Menu", m => screen = Page<CreditsScreen>(m.transform, s =>
        {
            s.SecretTapeCredits = 3;
            s.NormalCredits = Text(s.transform, "Normal", "Everyone").gameObject;
            s.RedactedCredits = Text(s.transform, "Redacted", "Almost everyone").gameObject;
            On<Image>(s.RedactedCredits.transform, "Logo");
        })));

        menu.ShowMenuScreen<CreditsScreen>();
        Engine.Run(0.25f);
        // With one tape unlocked against three needed, the redacted set is the one faded in.
        // Halfway through the fade, both its text and its logo are near half alpha, while the
        // normal set stays at 1.
        Assert.Equal(0.5f, screen.RedactedCredits.GetComponentInChildren<Image>().color.a, 1);
        Assert.Equal(0.5f, screen.RedactedCredits.GetComponent<TextMeshProUGUI>().color.a, 1);
        Assert.Equal(1f, screen.NormalCredits.GetComponent<TextMeshProUGUI>().color.a);
        Engine.Run(0.3f);
        Assert.Equal(1f, screen.RedactedCredits.GetComponent<TextMeshProUGUI>().color.a);

        // A CreditsScreen with neither credit set assigned logs an error naming its object as soon
        // as its menu goes live.
        Live(On<Menu>(null, "Title", m => On<CreditsScreen>(m.transform, "Unset")));
        Assert.True(Logged("Credits not set on CreditsScreen Unset"));
    }
}
