/*
 * Sets up the scene at start and handles leaving it. Unless DebugMode is on, Start runs a routine
 * that fades the camera and restores prop states from SaveManager data through SetupScene. The
 * routine then picks an intro path from the saved puzzle and ending flags, and only afterwards
 * refreshes furniture and enables movement. Loop saves watched videos and returns to the title.
 * FadeOutAudio ramps the video audio down. OnDestroy stops the library ambience and empties
 * TapeEvent.ClearEventsOnLoad after clearing each event's listeners.
 */
using FMODUnity;
using TalmeRa.Dorvodor.SecondGame;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : Singleton<GameManager> {

    public bool DebugMode;
    public Material staticMaterial;

    [Header("Props")]
    public FrontDesk frontDesk;
    public OfficeDoor officeDoor;
    public OfficeDesk officeDesk;
    public Hammer hammer;
    public TrainSet trainSet;
    public BarcodePoster barcodePoster;
    public TapeComponent frogTape;

    [Header("Cutscene")]
    public CutsceneData introCutscene;

    public string[] centerTVPuzzles;

    /// <summary>
    /// Seconds FadeAudioRoutine takes to bring the video volume from its starting level to zero.
    /// </summary>
    public float ObFadeOutTime = 5.0f;
    public List<StudioEventEmitter> libraryAmbienceEmitters = new();

    public void Start() {
        if (!DebugMode) {
            StartCoroutine(GameStartRoutine());
        }
        else {
            // Debug mode skips the fade, SetupScene and the intro entirely, and only enables
            // movement.
            PlayerInputController.Instance.ToggleMovement(true);
        }
    }

    private void OnDestroy() {
        StopLibraryAmbience();

        // Each event's listeners are cleared before the list itself is emptied.
        for (int i = 0; i < TapeEvent.ClearEventsOnLoad.Count; i++) {
            TapeEvent.ClearEventsOnLoad[i].ClearListeners();
        }
        TapeEvent.ClearEventsOnLoad.Clear();
    }

    public void Loop(bool fade = false, bool setupLoop = false) {
        // Watched videos are saved before the scene changes, and the loop save setup runs only
        // when setupLoop is true.
        VideoManager.Instance.SaveWatchedVideos();
        if (setupLoop) {
            SaveManager.Instance.SetupSaveForLoop(true);
        }

        PlayerCamera.Instance.CutToBlack();
        SceneLoadManager.Instance.GoToTitle(fade);
    }

    public void StopLibraryAmbience() {
        for (int i = 0; i < libraryAmbienceEmitters.Count; i++) {
            libraryAmbienceEmitters[i].Stop();
        }
    }

    public void FadeOutAudio() {
        StartCoroutine(FadeAudioRoutine());
    }

    private IEnumerator FadeAudioRoutine() {
        float startVol = VideoManager.Instance.VideoAudio.volume;
        float percentage = 0.0f;
        
        // Mathf.Lerp clamps its fraction to 1, so the volume lands on exactly 0.0 and the loop
        // ends. A starting volume of zero skips the loop.
        while (VideoManager.Instance.VideoAudio.volume != 0.0f) {
            yield return null;
            // Example: with ObFadeOutTime 5 and a frame time of 0.02, the fraction grows by 0.004
            // each frame and reaches 1 after 250 frames.
            percentage += Time.deltaTime / ObFadeOutTime;
            VideoManager.Instance.VideoAudio.volume = Mathf.Lerp(startVol, 0.0f, percentage);
        }
    }

    private IEnumerator GameStartRoutine() {
        PlayerCamera.Instance.Fade(true, 2.0f, Color.black);
        yield return null;

        SetupScene();

        // The intro is considered only when no puzzle is saved. If the toy ending is already
        // obtained, the intro objects are hidden at once and Playthrough is set to 2. Otherwise
        // the cutscene plays to its end and Playthrough is set to 1. A saved puzzle hides the
        // intro objects and leaves Playthrough unchanged.
        if (string.IsNullOrEmpty(SaveManager.Instance.Data.CurrentPuzzle)) {
            if (SaveManager.Instance.Data.GetBool(SaveVariables.ToyEndingObtained)) {
                introCutscene.hideOnEnd.SetActive(false);
                RuntimeManager.StudioSystem.setParameterByName("Playthrough", 2);
            }
            else {
                yield return CutsceneManager.Instance.PlayAnimatedCutscene(introCutscene);
                RuntimeManager.StudioSystem.setParameterByName("Playthrough", 1);
            }
        }
        else {
            introCutscene.hideOnEnd.SetActive(false);
        }

        // Runs only after any intro cutscene has finished, so the player cannot move during it.
        FurnitureManager.Instance.UpdateState();
        PlayerInputController.Instance.ToggleMovement(true);
    }

    private void SetupScene() {
        WoodenActivityBlock.Instance.ResetNightlightSfx();

        hammer.Setup();
        officeDoor.Setup();
        frontDesk.Setup();

        // The piggy bank is shown only if its flag is set and an instance exists in the scene.
        if (SaveManager.Instance.Data.GetBool(SaveVariables.BrokenPiggyBank) && BrokenPiggyBank.Instance != null) {
            BrokenPiggyBank.Instance.gameObject.SetActive(true);
        }

        // The train set appears only when it was completed and is also locked for this
        // playthrough.
        if (SaveManager.Instance.Data.GetBool(SaveVariables.CompletedTrainSet) && SaveManager.Instance.Data.GetBool(SaveVariables.LockTrainSetForPlaythrough)) {
            trainSet.gameObject.SetActive(true);
        }

        // Places the TV from the saved TVCentered flag. If centerTVPuzzles is empty, the TV
        // position is left untouched.
        for (int i = 0; i < centerTVPuzzles.Length; i++) {
            if (SaveManager.Instance.Data.GetBool(SaveVariables.TVCentered)) {
                TV.Instance.SetPositionCentered(true, false);
            }
            else {
                TV.Instance.SetPositionCentered(false, false);
            }
        }

        if (SaveManager.Instance.Data.GetBool(SaveVariables.CompletedFrog)) {
            frogTape.gameObject.SetActive(false);
        }

        if (SaveManager.Instance.Data.GetBool(SaveVariables.TerrariumOpened)) {
            Terrarium.Instance.Open(false);
        }

        if (SaveManager.Instance.Data.GetBool(SaveVariables.HasHammer)) {
            barcodePoster.SetupTearablePoster();
        }

        // Only active Printer objects are found here, because the inactive-inclusive overload is
        // not used.
        Printer[] printers = FindObjectsOfType<Printer>();
        foreach (Printer printer in printers) {
            printer.Initialize();
        }
    }
}
