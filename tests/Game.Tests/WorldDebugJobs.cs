/*
 * Drives the development-build debug keys with simulated key taps against the scene that Build
 * sets up. Each key's effect on the player, the video, achievements, the credits roll and title
 * loads is then checked. Every key goes through Tap, which presses, runs a frame, releases and
 * runs a second frame. Build must come before any tap because it creates the managers the keys
 * reach. It runs a second time after the credits have already loaded the title once.
 */
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class WorldDebugJobs : WorldTest
{
    /// <summary>
    /// Shift, when asked for, goes down before the key so that both are held during the first
    /// frame. Shift is released every time, pressed or not, and the trailing frame lets the key-up
    /// register before the next tap.
    /// </summary>
    static void Tap(KeyCode key, bool shift = false)
    {
        if (shift) Engine.PressKey(KeyCode.LeftShift);
        Engine.PressKey(key);
        Engine.Frame();
        Engine.ReleaseKey(key);
        Engine.ReleaseKey(KeyCode.LeftShift);
        Engine.Frame();
    }

    /// <summary>The player's scene with the managers the debug keys reach, and the tool itself.</summary>
    TestTool Build()
    {
        Scene();
        Make<SaveManager>(setup: s => s.AutoSaveIcon = Child<Image>(s.transform, "AutoSaveIcon"));
        Make<SceneLoadManager>(setup: s =>
        {
            s.LoadingText = Child<TextMeshProUGUI>(s.transform, "Loading");
            s.AutoSaveText = Child<TextMeshProUGUI>(s.transform, "AutoSave");
            s.AutoSaveWarning = s.AutoSaveText.gameObject;
        });
        Make<VideoManager>(setup: v => v.gameObject.AddComponent<VideoPlayer>().clip = new VideoClip("Tape", 30));
        Make<GameManager>(setup: g => g.DebugMode = true);
        Make<PauseMenu>(setup: p => Child<MainPauseScreen>(p.transform, "Main"));
        Make<ConfirmationWindow>(setup: w => Child<TextMeshProUGUI>(w.transform, "Text"));
        Make<DorvodorSteamworks>();
        Make<CreditsMenu>(setup: c => { c.CreditsRectTransform = Child<RectTransform>(c.transform, "Roll"); c.CreditsRectTransform.sizeDelta = new Vector2(0f, 100f); c.CreditsMusic = Sfx("Credits"); });
        // The tool is made after every manager it reaches. Its teleport targets sit at z = 8 and x
        // = 20, the positions the F7 and F8 asserts expect.
        return Make<TestTool>(setup: t =>
        {
            t.developmentText = Child<TextMeshProUGUI>(t.transform, "Text");
            t.tapes = Child<Transform>(null, "Tapes").gameObject;
            t.teleportToTVPosition = Child<Transform>(null, "AtTV", new Vector3(0f, 0f, 8f));
            t.teleportToOfficePosition = Child<Transform>(null, "AtOffice", new Vector3(20f, 0f, 0f));
        });
    }

    // Job 21: the debug keys of a development build.
    [Fact]
    public void DebugKeysWorkOnlyInADevelopmentBuild()
    {
        FMODUnity.RuntimeManager.StudioSystem.setParameterByName("credit speed", 0f); // a global parameter of the bank
        int titles = 0;
        Engine.RegisterScene("Title", () => titles++);
        TestTool tool = Build();
        Tap(KeyCode.F1);
        // Without the development-build flag, F1 must leave the tool, the global mode and the help
        // text all off.
        Assert.False(tool.isActive || BuildManager.developmentMode || tool.developmentText.enabled);

        BuildManager.developmentBuild = true;
        Tap(KeyCode.F1);
        Assert.True(tool.isActive && BuildManager.developmentMode && tool.developmentText.enabled);
        Assert.StartsWith("DEBUG COMMANDS:", tool.developmentText.text);
        Tap(KeyCode.F3);
        Assert.Equal(30f, Player.MoveSpeed);
        Tap(KeyCode.F4);
        Assert.False(tool.tapes.activeSelf);
        Tap(KeyCode.F7);
        Assert.Equal(8f, Player.transform.position.z);
        Tap(KeyCode.F8);
        Assert.Equal(20f, Player.transform.position.x);
        Tap(KeyCode.F12);
        Assert.False(Player.CrosshairImage.enabled || Cursor.visible);
        Tap(KeyCode.F12);
        Assert.True(Player.CrosshairImage.enabled);

        VideoPlayer video = VideoManager.Instance.VideoPlayer;
        video.time = 20;
        // Shift+F3 moves the video forward. From 20 s, the first tap gives 25 and the second gives
        // 29, not 30, which is one second short of the 30-second clip set up in Build.
        Tap(KeyCode.F3, true);
        Assert.Equal(25, video.time, 1);
        Tap(KeyCode.F3, true);
        Assert.Equal(29, video.time, 1);

        // The achievement is unlocked first so that accepting the shift+F5 confirmation has
        // something to clear.
        new Steamworks.Data.Achievement("TRAIN_ACHIEVEMENT_1_2").Trigger();
        Tap(KeyCode.F5, true);
        Assert.True(MenuManager.Instance.GameIsPaused && ConfirmationWindow.Instance.gameObject.activeSelf);
        ConfirmationWindow.Instance.AcceptConfirmationButton();
        Assert.False(new Steamworks.Data.Achievement("TRAIN_ACHIEVEMENT_1_2").State);
        MenuManager.Instance.PauseGame(false);

        // Credits roll with the player held still, then the game loops back to the title.
        Tap(KeyCode.F10);
        Assert.True(CreditsMenu.Instance.gameObject.activeSelf);
        Assert.False(Player.movementEnabled || MenuManager.Instance.CanPause);
        // After 6.5 s of running, the roll has ended and Title has loaded once, as counted by the
        // registered callback.
        Engine.Run(6.5f);
        Assert.Equal(1, titles);

        // A second Build gives the shift+F8 path a new scene and managers. Marking the puzzle
        // solved then leads to a second Title load within 5.5 s.
        Build();
        Tap(KeyCode.F8, true);
        Assert.True(SaveManager.Instance.Data.CurrentPuzzleSolved);
        Engine.Run(5.5f);
        Assert.Equal(2, titles);
    }
}
