/*
 * Runs a three-statue puzzle driven by tape events: enable, prepare and disable events switch the
 * radio, lamp and statue triggers on and off. A triggered radio turned to full volume, or a
 * triggered lamp switched on, plays a scene on the current tape. When every statue reports
 * success, Complete plays the cutscene and hooks RewardTape to the end-episode event; RewardTape
 * saves the solved state, swaps the statues for a stacked set near the player and arms the tape
 * pickup. A separate fail counter, fed by tape events, replaces the current scene and places a
 * secret tape once it reaches failLimit.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;

namespace TalmeRa.Dorvodor.SecondGame {
    public class WiseMonkeys : Resettable {
        [System.Serializable]
        public class InputOutputSceneData
        {
            public SceneData inputScene;
            public SceneData outputScene;
        }

        public WoolyToy woolyToy;

        public ReplacementSceneInfo firstSceneReplacement;

        public TapeEvent startEpisodeEvent, endEpisodeEvent;
        public ClickableObject tapeClickable;

        [Header("Enable Tape Events")]
        public TapeEvent hearEnableEvent;
        public TapeEvent smellEnableEvent, seeEnableEvent;

        [Header("Disable Tape Events")]
        public TapeEvent hearDisableEvent;
        public TapeEvent smellDisableEvent, seeDisableEvent;

        [Header("Prepare Statue Tape Events")]
        public TapeEvent hearPrepareEvent;
        public TapeEvent smellPrepareEvent, seePrepareEvent;

        [Header("Props")]
        public Lamp lamp;
        public Radio radio;

        [Header("Statues")]
        public MonkeyStatue hearMonkey;
        public MonkeyStatue speakMonkey, seeMonkey;
        public GameObject stackedMonkeys;

        [Header("Scene Data")]
        public SceneData seeSceneData;
        public List<InputOutputSceneData> hearSceneDatas;

        /// <summary>
        /// Index into PuzzleManager.Puzzles; RewardTape records that puzzle's name as solved.
        /// </summary>
        public int puzzleIndex;

        /// <summary>
        /// Guards the tape pickup handler so that centering the TV and swapping the ambience happen
        /// only on the first click.
        /// </summary>
        private bool tapeClicked;

        public FMODUnity.EventReference towerAmbienceSfx, takeTapeSfx, radioSfx;

        [Header("Secret Tape")]
        public GameObject originalPoster, secretPoster;
        public TapeEvent incrementFailTapeEvent, resetFailTapeEvent;
        public List<ReplacementSceneInfo> failReplacementScenes = new List<ReplacementSceneInfo>();
        /// <summary>
        /// Fails counted since the last reset; IncrementFail acts on every increment once the count
        /// reaches failLimit.
        /// </summary>
        public int failCount = 0;
        public int failLimit = 3;
        public FMODUnity.EventReference secretTapeSfx;
        public Transform secretTapePosition;

        public AudioCutseneData cutscene;

        private void Start()
        {
            startEpisodeEvent.AddListener(ResetProps);
            startEpisodeEvent.AddListener(FirstViewing);
            hearEnableEvent.AddListener(radio.EnableTrigger);
            seeEnableEvent.AddListener(lamp.EnableTrigger);
            hearDisableEvent.AddListener(DisableHear);
            smellDisableEvent.AddListener(DisableSmell);
            seeDisableEvent.AddListener(DisableSee);
            hearPrepareEvent.AddListener(hearMonkey.EnableTrigger);
            smellPrepareEvent.AddListener(speakMonkey.EnableTrigger);
            seePrepareEvent.AddListener(seeMonkey.EnableTrigger);
            // The statues' success state argument is ignored; each success re-checks all three
            // statues.
            hearMonkey.onSuccess += (state) => CheckStatues();
            speakMonkey.onSuccess += (state) => CheckStatues();
            seeMonkey.onSuccess += (state) => CheckStatues();
            radio.onAdjustVolume += OnAdjustRadioVolume;
            lamp.onToggle += OnToggleLamp;
            resetFailTapeEvent.AddListener(ResetFail);
            incrementFailTapeEvent.AddListener(IncrementFail);
        }

        /// <summary>
        /// Stops the tower ambience that RewardTape starts whenever this component is disabled.
        /// </summary>
        private void OnDisable()
        {
            AudioManager.StopSFX(towerAmbienceSfx);
        }

        void ResetFail()
        {
            failCount = 0;
        }

        void IncrementFail()
        {
            failCount++;

            // With failLimit 3, the third increment and any later one before a reset attempt the
            // replacement.
            if (failCount >= failLimit)
            {
                for (int i = 0; i < failReplacementScenes.Count; i++)
                {
                    // Only a current scene listed as an originalScene is replaced; on a match, the
                    // secret tape from TapeManager is moved to secretTapePosition and the original
                    // poster is shown again.
                    SceneData currentScene = TV.Instance.CurrentTape.CurrentScene;

                    if (failReplacementScenes[i].originalScene == currentScene)
                    {
                        TV.Instance.CurrentTape.ReplaceCurrentScene(failReplacementScenes[i].replacementScene);
                        Component secretTape = Singleton<TapeManager>.Instance.GetPatienceSecretTape(true);

                        secretTape.transform.position = secretTapePosition.position;
                        secretTape.transform.rotation = secretTapePosition.rotation;

                        originalPoster.SetActive(true);
                        secretPoster.SetActive(false);

                        AudioManager.PlaySFX(secretTapeSfx, null, Singleton<PlayerInputController>.Instance.transform);
                    }
                }
            }
        }

        /// <summary>
        /// Queues firstSceneReplacement on the current tape and shows the secret poster; RewardTape
        /// or the fail path later swap the posters back.
        /// </summary>
        void FirstViewing()
        {
            TV.Instance.CurrentTape.AddReplacementScene(firstSceneReplacement.originalScene, firstSceneReplacement.replacementScene);
            originalPoster.SetActive(false);
            secretPoster.SetActive(true);
        }

        /// <summary>
        /// The smell events drive speakMonkey; no smell prop exists to disable.
        /// </summary>
        void DisableSmell()
        {
            speakMonkey.DisableTrigger();
        }

        void DisableHear()
        {
            radio.DisableTrigger();
            hearMonkey.DisableTrigger();
        }

        void DisableSee()
        {
            lamp.DisableTrigger();
            seeMonkey.DisableTrigger();
        }

        /// <summary>
        /// Fires only when the radio's trigger is armed and the volume reaches 1 or more; the
        /// trigger is disarmed first so the scene plays once.
        /// </summary>
        public void OnAdjustRadioVolume(float volume)
        {
            if (radio.isTriggered && volume >= 1)
            {
                radio.DisableTrigger();
                PlaySceneData(hearSceneDatas);
            }
        }

        /// <summary>
        /// Only switching the lamp on while its trigger is armed plays seeSceneData; switching it
        /// off is ignored.
        /// </summary>
        public void OnToggleLamp(bool state)
        {
            if (lamp.isTriggered)
            {
                if (state)
                {
                    lamp.DisableTrigger();
                    TV.Instance.CurrentTape.PlayScene(seeSceneData, true, true);
                }
            }
        }

        public void CheckStatues()
        {
            if (hearMonkey.success && seeMonkey.success && speakMonkey.success)
            {
                Complete();
            }
        }

        /// <summary>
        /// Plays the output of the first pair whose input is the tape's current scene; with no
        /// match, nothing plays and an error is logged.
        /// </summary>
        public void PlaySceneData(List<InputOutputSceneData> scenes)
        {
            for (int i = 0; i < scenes.Count; i++)
            {
                if (TV.Instance.CurrentTape.CurrentScene == scenes[i].inputScene)
                {
                    TV.Instance.CurrentTape.PlayScene(scenes[i].outputScene, true, true);
                    return;
                }
            }

            Debug.LogError("Cannot find input scene: " + TV.Instance.CurrentTape.CurrentScene.name);
        }

        /// <summary>
        /// RewardTape is subscribed here rather than in Start, so the reward runs only on the
        /// end-episode event that follows completion.
        /// </summary>
        void Complete()
        {
            Singleton<CutsceneManager>.Instance.PlayAudioCutscene(cutscene);
            endEpisodeEvent.AddListener(RewardTape);
            AudioManager.PlaySFX(radioSfx);
        }

        void RewardTape()
        {
            originalPoster.SetActive(true);
            secretPoster.SetActive(false);
            woolyToy.DisableTape();

            if (Singleton<DorvodorSteamworks>.Instance != null)
            {
                Singleton<DorvodorSteamworks>.Instance.UnlockAchievement("MONKEYS_ACHIEVEMENT_1_5");
            }
            // Persists the solved state, sets both solved tape indices to 0 and raises the
            // follow-on flags before a single Save call.
            Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.DisableWoolyTape, true);
            Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolvedTapeIndex = 0;
            Singleton<SaveManager>.Instance.Data.PreviousPuzzleSolvedTapeIndex = 0;
            Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved = true;
            Singleton<SaveManager>.Instance.Data.AddSolvedPuzzle(Singleton<PuzzleManager>.Instance.Puzzles[this.puzzleIndex].Name);
            Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.TVCentered, true);
            Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.BrokenPiggyBank, true);
            Singleton<SaveManager>.Instance.Save();

            if (BrokenPiggyBank.Instance != null)
            {
                BrokenPiggyBank.Instance.gameObject.SetActive(true);
            }

            seeMonkey.gameObject.SetActive(false);
            hearMonkey.gameObject.SetActive(false);
            speakMonkey.gameObject.SetActive(false);

            stackedMonkeys.SetActive(true);

            // Places the stack 5 units along negative world x from the player while keeping the
            // stack's own height.
            Vector3 monkeysPosition = Singleton<PlayerInputController>.Instance.transform.position;
            monkeysPosition.y = stackedMonkeys.transform.position.y;
            monkeysPosition.x -= 5;

            stackedMonkeys.transform.position = monkeysPosition;

            tapeClickable.OnClickDownEvent += (GameObject go) => 
            {
                if (tapeClicked == false)
                {
                    TV.Instance.SetPositionCentered(true);
                    lamp.gameObject.SetActive(false);
                    tapeClicked = true;

                    AudioManager.StopSFX(towerAmbienceSfx, true);
                    AudioManager.PlaySFX(takeTapeSfx, null, stackedMonkeys.transform);
                }
            };

            // Removing itself keeps a later end-episode event from granting the reward again.
            endEpisodeEvent.RemoveListener(RewardTape);

            AudioManager.PlaySFX(towerAmbienceSfx, null, stackedMonkeys.transform);
        }

        /// <summary>
        /// Resets both props and disarms every trigger, so each episode starts with every trigger
        /// off.
        /// </summary>
        public void ResetProps()
        {
            lamp.Reset();

            radio.Reset();

            DisableAll();
        }

        public void DisableAll()
        {
            DisableSee();
            DisableSmell();
            DisableHear();
        }
    }
}
