/*
 * Drives the title screen through the shared test engine: each test builds it with TitleScene,
 * clicks or presses keys, advances simulated time with Engine.Run, then checks scene objects, save
 * data and played audio. Starting a new game and quitting both go through the ConfirmationWindow
 * singleton, whose question is read through Question. Tests that build a second scene call
 * Engine.Reset and assign PersistentDataPath again first, so the second title starts from fresh
 * engine state but still reads saves from the test's DataPath.
 */
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class MenuTitleJobs : MenuTest
{
    /// <summary>
    /// Passing true makes the search include inactive children, so the text is found wherever it
    /// sits under the window.
    /// </summary>
    static TextMeshProUGUI Question => ConfirmationWindow.Instance.GetComponentInChildren<TextMeshProUGUI>(true);

    [Fact]
    public void NewGameOverASaveAsksShowsTheLetterThenClearsSavesAndLoadsTheIntro()
    {
        // The intro scene is registered before the title loads it; the final assert expects it to
        // be the active scene.
        Engine.RegisterScene("Attic_Intro", () => { });
        Title title = TitleScene(gameStarted: true);
        // A non-empty puzzle lets the test show that accepting the confirmation keeps it, and only
        // clicking past the letter clears it.
        SaveManager.Instance.Data.CurrentPuzzle = "Frog";
        Assert.True(title.ContinueClickable.gameObject.activeSelf);
        Assert.StartsWith("NewGame", title.StartGameClickable.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.Equal("v1.0", title.VersionNumber.text);

        // The first click only raises the confirmation and locks the start button until the window
        // is closed.
        Click();
        Assert.StartsWith("Are you sure you want to start a new game?", Question.text);
        Assert.False(title.StartGameClickable.CanClick);
        ConfirmationWindow.Instance.CloseConfirmationWindowButton();
        Assert.True(title.StartGameClickable.CanClick);

        Click();
        ConfirmationWindow.Instance.AcceptConfirmationButton();
        // After 1.2 s the letter is up, and the assert expects both the blackout alpha and the
        // video volume to have reached zero.
        Engine.Run(1.2f);
        Assert.True(title.KateLetter.activeSelf);
        Assert.Equal((0f, 0f), (PlayerCamera.Instance.BlackoutImage.color.a, VideoManager.Instance.VideoAudio.volume));
        Assert.Equal("Frog", SaveManager.Instance.Data.CurrentPuzzle);

        // Clicking past the letter resets the save: the puzzle becomes an empty string,
        // GameStarted is set and save.sav is written under DataPath.
        Click();
        Assert.Equal(("", true), (SaveManager.Instance.Data.CurrentPuzzle, SaveManager.Instance.Data.GameStarted));
        Assert.Contains("\"GameStarted\":true", System.IO.File.ReadAllText(System.IO.Path.Combine(DataPath, "save.sav")));
        Assert.True(AudioManager.IsPlaying(title.startGameFmodEvent));
        // 3.5 s more of simulated time lets the scene change finish.
        Engine.Run(3.5f);
        Assert.Equal("Attic_Intro", Engine.ActiveScene);
    }

    [Fact]
    public void ContinueShowsOnlyForAStartedSaveAndLoadsTheGame()
    {
        // A save whose game was never started hides Continue.
        Assert.False(TitleScene(gameStarted: false).ContinueClickable.gameObject.activeSelf);

        // The data path is assigned again after the reset so the second title reads its save from
        // the test folder.
        Engine.Reset();
        Engine.PersistentDataPath = DataPath;
        Engine.RegisterScene("Game", () => { });
        Title title = TitleScene(gameStarted: true);
        title.ContinueClickable.MouseUpInput();
        // Continue locks itself after one click while the load runs.
        Assert.False(title.ContinueClickable.CanClick);
        Engine.Run(3.5f);
        Assert.Equal("Game", Engine.ActiveScene);
    }

    [Fact]
    public void OptionsOpensTheTitleMenuAndQuitAsksBeforeQuitting()
    {
        Title title = TitleScene(gameStarted: false);
        title.OptionsClickable.MouseUpInput();
        Assert.True(TitleMenu.Instance.gameObject.activeSelf);
        Assert.True(TitleMenu.Instance.GetComponentInChildren<OptionsScreen>().gameObject.activeSelf);
        // With the options menu open, the other title clickables are locked; hiding the menu by
        // hand does not restore them, so ResetClickables is called.
        Assert.False(title.QuitClickable.CanClick);
        TitleMenu.Instance.gameObject.SetActive(false);
        title.ResetClickables();

        title.QuitClickable.MouseUpInput();
        Assert.Equal("Are you sure you want to quit?", Question.text);
        ConfirmationWindow.Instance.CloseConfirmationWindowButton();
        Assert.True(title.QuitClickable.CanClick);
        // Cancelling must leave the game running; HasQuit is set only after accepting.
        Assert.False(Engine.HasQuit);

        title.QuitClickable.MouseUpInput();
        ConfirmationWindow.Instance.AcceptConfirmationButton();
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void HoldingEscapeResetsSettingsAndDemoZoomBringsTheLightsUp()
    {
        TitleScene(gameStarted: false);
        // One keyboard binding for action 1 is deleted so the reset can be seen to restore it; the
        // later count expects two bindings.
        ControllerMap keyboard = PlayerInputController.Instance.RewiredPlayer.controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default");
        keyboard.DeleteElementMap(System.Linq.Enumerable.First(keyboard.ElementMapsWithAction(1)).id);
        PlayerPrefs.SetFloat("Volume", 0.2f);

        // The hold must last longer than 1.5 s: Volume is still stored at 1.5 s and gone at 2.1 s
        // (1.5 + 0.6).
        Engine.PressKey(KeyCode.Escape);
        Engine.Run(1.5f);
        Assert.True(PlayerPrefs.HasKey("Volume"));
        Engine.Run(0.6f);
        Engine.ReleaseKey(KeyCode.Escape);
        Assert.False(PlayerPrefs.HasKey("Volume"));
        // The map is fetched again so the count is taken from the maps as they stand after the
        // reset.
        keyboard = PlayerInputController.Instance.RewiredPlayer.controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default");
        Assert.Equal(2, System.Linq.Enumerable.Count(keyboard.ElementMapsWithAction(1)));
        Assert.True(AudioManager.IsPlaying(FMODUnity.RuntimeManager.PathToEventReference("event:/UI/Reset")));
        Assert.False(Menus.GameIsPaused);

        Engine.Reset();
        Engine.PersistentDataPath = DataPath;
        // The lamp starts at intensity 2, which is where the demo zoom must bring it back to.
        Light lamp = Live(On<Light>(null, "Lamp", l => l.intensity = 2f));
        // doDemoZoom is static, so it is set before TitleScene builds the title.
        Title.doDemoZoom = true;
        TitleScene(gameStarted: false);
        Transform cam = PlayerCamera.Instance.Cam.transform;
        // At the start of the zoom the lamp is dark, the camera sits 5 units back at z = -5 and
        // the cursor is hidden.
        Assert.Equal((0f, new Vector3(0, 1, -5), false), (lamp.intensity, cam.position, Cursor.visible));
        Engine.Run(0.75f);
        // At 0.75 s the lamp is about halfway up, so roughly 1 of its 2, within 0.8 to 1.2.
        Assert.InRange(lamp.intensity, 0.8f, 1.2f);
        Engine.Run(1f);
        // By 1.75 s the lamp is back at 2, the camera has moved forward to z = 0 and the cursor
        // shows again.
        Assert.Equal((2f, new Vector3(0, 1, 0), true), (lamp.intensity, cam.position, Cursor.visible));
    }
}
