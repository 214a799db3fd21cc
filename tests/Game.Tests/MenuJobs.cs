/*
 * Exercises the pause menu as the player meets it: the pause key, moving between screens, the
 * confirmation window and quitting to the title. Each test builds the game scene from MenuTest and
 * drives the menus through their button methods or simulated keys. It then checks screen activity,
 * time scale, events and log lines. The screen stack decides where GoToPreviousScreen leads, and
 * the confirmation window stands between the quit button and the scene change.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class MenuPauseJobs : MenuTest
{
    [Fact]
    public void PauseKeyOpensMenuStopsTimeAndRemapBlocksUnpause()
    {
        GameScene();
        int paused = 0, unpaused = 0;
        // Counting both events lets the test check that the blocked Escape press below raises
        // neither.
        Menus.Event_OnPause += () => paused++;
        Menus.Event_OnUnpause += () => unpaused++;

        Tap(KeyCode.Escape);
        Assert.True(Menus.GameIsPaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Pause.gameObject.activeSelf);
        Assert.True(Pause.GetComponentInChildren<MainPauseScreen>().gameObject.activeInHierarchy);

        Pause.ShowMenuScreen<ControlRemapScreen>();
        // While the remap screen is open, Escape leaves the game paused and the pause menu shown.
        Tap(KeyCode.Escape);
        Assert.True(Menus.GameIsPaused);
        Assert.True(Pause.gameObject.activeSelf);

        Remap.GoToPreviousScreen();
        Tap(KeyCode.Escape);
        Assert.False(Menus.GameIsPaused);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Pause.gameObject.activeSelf);
        // One pause and one unpause in total: the Escape press ignored on the remap screen counted
        // for neither.
        Assert.Equal((1, 1), (paused, unpaused));
    }
}

public class MenuNavigationJobs : MenuTest
{
    [Fact]
    public void ScreenButtonsOpenScreensAndBackWalksTheStack()
    {
        GameScene();
        Menus.PauseGame(true);
        MainPauseScreen main = Pause.GetComponentInChildren<MainPauseScreen>();

        main.OptionsButton();
        Options.GraphicsButton();
        // Opening a child screen hides its parent, so only one screen of the stack is active at a
        // time.
        Assert.True(Graphics.gameObject.activeSelf);
        Assert.False(Options.gameObject.activeSelf);
        Graphics.GoToPreviousScreen();
        Options.SubtitlesButton();
        Assert.True(Subtitles.gameObject.activeSelf);
        Subtitles.GoToPreviousScreen();
        Options.InputButton();
        InputOptions.RemapButton();
        Assert.True(Remap.gameObject.activeSelf);
        Remap.GoToPreviousScreen();
        InputOptions.GoToPreviousScreen();
        Options.GoToPreviousScreen();
        // Going back from each screen in turn returns to the main pause screen, with both Options
        // and the input screen hidden.
        Assert.True(main.gameObject.activeSelf);
        Assert.False(Options.gameObject.activeSelf || InputOptions.gameObject.activeSelf);

        main.GoToPreviousScreen();
        // The main screen is the bottom of the stack, so going back from it only logs.
        Assert.True(Logged("Cannot return to previous menu"));
        // The pause menu holds no CreditsScreen, so asking for one returns null and logs the type
        // and the menu's name.
        Assert.Null(Pause.ShowMenuScreen<CreditsScreen>());
        Assert.True(Logged("No screen of type 'CreditsScreen' found in menu PauseMenu"));
        // A screen object that is not a child of the menu is refused the same way.
        Assert.Null(Pause.ShowMenuScreen(On<MenuScreen>(null, "Stray")));
        Assert.True(Logged("No screen of type 'MenuScreen' found"));
    }
}

public class MenuConfirmJobs : MenuTest
{
    [Fact]
    public void ConfirmationWindowShowsTextRunsTheChosenActionAndHides()
    {
        ConfirmationWindow window = Live(On<ConfirmationWindow>(null, "ConfirmationWindow", w => Text(w.transform, "Text")));
        // The window hides itself when it goes live, so it stays invisible until opened.
        Assert.False(window.gameObject.activeSelf);
        string ran = "";

        window.OpenConfirmationWindow("Sure?", () => ran += "yes", () => ran += "no");
        Assert.True(window.gameObject.activeSelf);
        Assert.Equal("Sure?", window.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        window.AcceptConfirmationButton();
        Assert.False(window.gameObject.activeSelf);

        window.OpenConfirmationWindow("Really?", () => ran += "yes", () => ran += "no");
        window.CloseConfirmationWindowButton();
        // Accept ran the first accept action and Close ran the second cancel action, which gives
        // "yesno".
        Assert.Equal("yesno", ran);

        window.OpenConfirmationWindow("Again?", () => ran += "yes");
        // When the window is opened without a cancel action, Close only hides it and runs nothing,
        // so "yesno" stays unchanged.
        window.CloseConfirmationWindowButton();
        Assert.False(window.gameObject.activeSelf);
        Assert.Equal("yesno", ran);
    }
}

public class MenuQuitToTitleJobs : MenuTest
{
    [Fact]
    public void QuitButtonConfirmsThenBlacksOutStopsAudioAndLoadsTitle()
    {
        // An empty Title scene gives the final scene load somewhere to land.
        Engine.RegisterScene("Title", () => { });
        GameScene();
        FMOD.Studio.EventInstance music = AudioManager.PlaySFX("event:/Music", null);
        Menus.PauseGame(true);
        MainPauseScreen main = Pause.GetComponentInChildren<MainPauseScreen>();
        ConfirmationWindow window = ConfirmationWindow.Instance;
        TMPro.TextMeshProUGUI text = window.GetComponentInChildren<TMPro.TextMeshProUGUI>(true);
        I2.Loc.LanguageSourceData table = I2.Loc.LocalizationManager.Sources[0];

        // With the term removed, the prompt falls back to the English sentence asserted below.
        table.RemoveTerm("UI/Confirm_QuitToTitle");
        main.QuitButton();
        Assert.Equal("Are you sure you want to return to the title? Any progress made since the last tape will be lost.", text.text);
        window.CloseConfirmationWindowButton();
        // Closing the prompt cancels the quit, so the game stays paused.
        Assert.True(Menus.GameIsPaused);

        table.AddTerm("UI/Confirm_QuitToTitle").SetTranslation(0, "Back to the title?");
        main.QuitButton();
        Assert.True(window.gameObject.activeSelf);
        Assert.Equal("Back to the title?", text.text);
        window.AcceptConfirmationButton();

        Assert.False(Menus.GameIsPaused);
        Assert.Equal(1f, Time.timeScale);
        // Accepting unpauses, restores normal time, blacks out the camera and stops the playing
        // music, all within the same call.
        Assert.Equal(Color.black, PlayerCamera.Instance.BlackoutImage.color);
        music.getPlaybackState(out FMOD.Studio.PLAYBACK_STATE state);
        Assert.Equal(FMOD.Studio.PLAYBACK_STATE.STOPPED, state);
        Engine.Run(3.5f);
        Assert.Equal("Title", Engine.ActiveScene);
        // After 3.5 seconds the Title scene is active and no MenuManager is left from the game
        // scene.
        Assert.Null(Object.FindObjectOfType<MenuManager>());
    }
}
