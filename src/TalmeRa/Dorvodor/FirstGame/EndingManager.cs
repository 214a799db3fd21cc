/*
 * Runs five scripted endings, each started by a TapeEvent listener registered in Start. Every Play
 * method starts a coroutine and stores its handle on MainTVRef's current tape. Most routines first
 * save an ending flag, then turn off puzzles, pause or movement, and run animations, sounds and
 * video through the singleton managers. Each routine waits on the yielded calls and lets the
 * others run alongside. All but the demo routine finish with GameManager.Loop; the demo sets up
 * the save for a loop and reloads the "Attic" scene. The credits routine can only continue once
 * ThrowBrick, fired by the smash clickable, clears waitingForBrickThrow.
 */
using System.Collections;
using TalmeRa.Dorvodor.FirstGame;
using FMODUnity;
using UnityEngine;
using UnityEngine.Video;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class EndingManager : Singleton<EndingManager>
    {
        /// <summary>
        /// Used only to reach CurrentTape for storing coroutine handles; the routines themselves
        /// act on TVRef.
        /// </summary>
        public TV MainTVRef;

        [Header("Demo Ending")]
        public TapeEvent DemoEndingEvent;
        public Light TrapdoorMoonlight;
        public Light MainLight;
        public AnimationClip EndingCameraTurnAnim, EndingHandAnim;

        [Header("Empty Attic Ending")]
        public TapeEvent EmptyAtticEndingEvent;
        public GameObject Puzzles, AtticProps;
        public Light DeskLight;
        public GameObject Trapdoor;
        public PlayerTrigger PlayerEndingTrigger;
        public TV TVRef;
        public GameObject LeaveNote;

        [Header("Monster Ending")]
        public TapeEvent MonsterEndingEvent;
        public SkinnedMeshRenderer MonsterRenderer;
        public EventReference TrapdoorBang;
        public AnimationClip CameraTurnAround;
        public EventReference TrapdoorBreak;
        public EventReference MonsterSounds;
        public AnimationClip MonsterEndingAnim, EndingDoorOpenAnim, CameraBackup, LightBlinkAnim;
        public Material LightOffMaterial;
        public GameObject LightOutParticle;
        public MeshRenderer LightMesh;

        [Header("Trapped Ending")]
        public TapeEvent TrappedEndingEvent;
        public GameObject TrapdoorWhiteout;
        public Transform AtticMusicTransform;
        public EventReference AtticMusicFmodEvent;
        /// <summary>
        /// Seconds waited after the white fade-out, before the camera is moved to
        /// TrappedEndCameraTransform.
        /// </summary>
        public float TeleportDelay = 1f;
        public Transform TrappedEndCameraTransform;
        public EventReference ButcherMusic;
        public SwingingMeat[] Meats;
        public GameObject MeatMan;
        public TapeVideo TurnOffVideo;
        /// <summary>
        /// Seconds the butcher view is held after the white fade-in and before the black fade-out.
        /// </summary>
        public float EndingTime = 4f;

        [Header("Credits Ending")]
        public TapeEvent CreditsEndingEvent;
        public TapeVideo TVFreakoutVideo;
        public AnimationClip TVFreakoutPlayerAnim;
        public AnimationClip TVFreakoutTVAnim;
        public ClickableObject TVSmashClickable;
        public AnimationClip BrickThrowAnim;
        public EventReference BrickThrowSound;
        /// <summary>
        /// Local position, and below local Euler rotation in degrees, applied after the brick is
        /// parented to MainTVMesh's transform, so both are relative to the TV mesh.
        /// </summary>
        public Vector3 BrickTVPos;
        public Vector3 BrickTVRot;
        public GameObject BrokenTV;
        public EventReference TVSmashSound;
        public ParticleSystem ExplosionParticle;
        public AnimationClip TVKnockbackAnim;
        public VideoPlayer[] WindowVideoPlayers;
        public VideoClip RainToSunVideo;
        public AnimationClip RainToSunLightAnim;
        public AnimationClip CameraSighAnim;
        public AnimationClip CameraTrueEndClip;
        public GameObject MysteryFigure;
        public GameObject MysteryRimLight;
        public EventReference MysteryEnterSound;
        /// <summary>
        /// Seconds LerpCameraToDir takes; a zero value makes the first step infinite on a frame
        /// with nonzero deltaTime, and the clamp then snaps straight to the target.
        /// </summary>
        public float CameraLerpToDirTime = 1f;
        /// <summary>
        /// Euler angles in degrees, turned into the camera's world rotation before the brick throw.
        /// </summary>
        public Vector3 CameraLookAtTVDir = new (-5.156f, -36.509f, -1.527f);
        /// <summary>
        /// Starts true and is cleared only by ThrowBrick; nothing in this class sets it true again.
        /// </summary>
        private bool waitingForBrickThrow = true;

        public void Start()
        {
            DemoEndingEvent.AddListener(PlayDemoEnding);
            EmptyAtticEndingEvent.AddListener(PlayEmptyAtticEnd);
            MonsterEndingEvent.AddListener(PlayMonsterEnd);
            TrappedEndingEvent.AddListener(PlayTrappedEnding);
            CreditsEndingEvent.AddListener(PlayCreditsEnding);
            // ThrowBrick is subscribed up front, but the clickable is only switched on partway
            // through the credits routine.
            this.TVSmashClickable.OnClickUpEvent += ThrowBrick;
        }

        private void PlayCreditsEnding()
        {
            Debug.Log("Playing Credits End");
            // Same pattern in all five Play methods: the running coroutine's handle goes onto the
            // main TV's current tape.
            MainTVRef.CurrentTape.AcceptedPromptOverrideRoutine = StartCoroutine(CreditsEndingRoutine());
        }

        private void ThrowBrick(GameObject clickedObj)
        {
            // clickedObj is ignored; the only effect is releasing the polling loop in
            // CreditsEndingRoutine.
            this.waitingForBrickThrow = false;
        }

        private IEnumerator CreditsEndingRoutine()
        {
            // The ending flag is saved before any waiting, so it is recorded however far the
            // sequence gets.
            Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.SunEndingObtained, true);
            Singleton<SaveManager>.Instance.Save(true);
            Singleton<PuzzleManager>.Instance.DisableAllPuzzles();
            Singleton<MenuManager>.Instance.CanPause = false;
            Singleton<PlayerInputController>.Instance.ToggleMovement(false);
            // With the camera under CameraZoomTransform, any later move of that transform carries
            // the camera with it.
            Singleton<PlayerCamera>.Instance.Cam.transform.parent = this.TVRef.CameraZoomTransform;
            this.TVRef.CurrentTape.gameObject.SetActive(false);
            // The check stops GetChild(0) from throwing on an empty transform; only the first
            // child moves, and worldPositionStays true keeps its world pose.
            if(this.TVRef.PauseButtonAnimTransform.childCount > 0)
            {
                this.TVRef.PauseButtonAnimTransform.GetChild(0).SetParent(this.TVRef.MainTVMesh.transform, true);
            }
            Singleton<PlayerCamera>.Instance.HideButtons();
            Singleton<CursorManager>.Instance.SetCursorVisible(false);
            Singleton<VideoManager>.Instance.PlayVideo(this.TVFreakoutVideo, false);
            // The TV animation is not yielded, so it plays alongside the player animation, which
            // the routine waits on.
            Singleton<AnimationManager>.Instance.PlayAnimation(this.TVFreakoutTVAnim);
            yield return Singleton<AnimationManager>.Instance.PlayAnimation(this.TVFreakoutPlayerAnim);
            this.TVSmashClickable.gameObject.SetActive(true);
            Singleton<AnimationManager>.Instance.GetClipAnimator(this.TVFreakoutPlayerAnim).enabled = false;
            Singleton<PlayerInputController>.Instance.endingLookEnabled = true;
            Singleton<PlayerInputController>.Instance.CrosshairImage.enabled = true;
            // Polls once per frame, with no timeout, until the smash clickable is clicked.
            while(this.waitingForBrickThrow == true)
            {
                yield return null;
            }
            this.TVSmashClickable.gameObject.SetActive(false);
            Singleton<PlayerInputController>.Instance.endingLookEnabled = false;
            Singleton<PlayerInputController>.Instance.CrosshairImage.enabled = false;
            // Waits for the full turn, so the throw always starts facing CameraLookAtTVDir.
            yield return StartCoroutine(LerpCameraToDir(this.CameraLookAtTVDir));
            AudioManager.PlaySFX(this.BrickThrowSound);
            // The brick clip's animator is on only while the throw plays and is turned off right
            // after.
            Singleton<AnimationManager>.Instance.GetClipAnimator(this.BrickThrowAnim).enabled = true;
            var brick = Singleton<PlayerInputController>.Instance.DropHeldObject(false, false);
            yield return Singleton<AnimationManager>.Instance.PlayAnimation(this.BrickThrowAnim);
            Singleton<AnimationManager>.Instance.GetClipAnimator(this.BrickThrowAnim).enabled = false;
            AudioManager.SetGlobalParamater("storm", 0);
            Singleton<VideoManager>.Instance.StopCurrentVideo();
            this.TVRef.MainTVMesh.enabled = false;
            this.BrokenTV.SetActive(true);
            AudioManager.PlaySFX(this.TVSmashSound);
            // The brick is parented first so the local pose set next is measured in the TV mesh's
            // space.
            brick.transform.parent = this.TVRef.MainTVMesh.transform;
            brick.transform.localPosition = this.BrickTVPos;
            brick.transform.localRotation = Quaternion.Euler(this.BrickTVRot);
            this.ExplosionParticle.Play();
            yield return Singleton<AnimationManager>.Instance.PlayAnimation(this.TVKnockbackAnim);
            // Each window player is stopped, set not to loop, given the new clip, rewound to frame
            // 0 and prepared.
            for(int i = 0; i < this.WindowVideoPlayers.Length; i++)
            {
                this.WindowVideoPlayers[i].Stop();
                this.WindowVideoPlayers[i].isLooping = false;
                this.WindowVideoPlayers[i].clip = this.RainToSunVideo;
                this.WindowVideoPlayers[i].frame = 0;
                this.WindowVideoPlayers[i].Prepare();
            }
            // The light animation runs alongside the camera sigh, which is the only one awaited.
            Singleton<AnimationManager>.Instance.PlayAnimation(this.RainToSunLightAnim);
            yield return Singleton<AnimationManager>.Instance.PlayAnimation(this.CameraSighAnim);
            if(DorvodorSteamworks.Instance != null)
            {
                DorvodorSteamworks.Instance.UnlockAchievement("SUN_END_ACHIEVEMENT_1_16");
            }
            // The true-ending branch needs at least 5 secret tapes: with 4 it skips the mystery
            // figure and the TrueEndingObtained flag, and with 5 it plays them.
            if(Singleton<SaveManager>.Instance.Data.GetInt(SaveVariables.SecretTapesUnlocked) >= 5)
            {

                AudioManager.PlaySFX(this.MysteryEnterSound, attachedToTransform: this.Trapdoor.transform);
                this.MysteryRimLight.SetActive(true);
                this.MysteryFigure.SetActive(true);
                yield return Singleton<AnimationManager>.Instance.PlayAnimation(this.CameraTrueEndClip);
                if(DorvodorSteamworks.Instance != null)
                {
                    DorvodorSteamworks.Instance.UnlockAchievement("TRUE_END_ACHIEVEMENT_1_17");
                }
                Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.TrueEndingObtained, true);
                Singleton<SaveManager>.Instance.Save(true);
            }
            // Credits come only after the 2 s fade to black, and Loop only after the credits
            // coroutine has finished.
            yield return Singleton<PlayerCamera>.Instance.Fade(false, 2f, Color.black);
            MenuSingleton<CreditsMenu>.Instance.gameObject.SetActive(true);
            yield return MenuSingleton<CreditsMenu>.Instance.StartCredits();
            Singleton<GameManager>.Instance.Loop(false, false);
        }

        /// <summary>
        /// Turns the camera's world rotation from where it is now toward the given Euler angles
        /// over CameraLerpToDirTime seconds.
        /// </summary>
        private IEnumerator LerpCameraToDir(Vector3 rotation)
        {
            Quaternion startRot = Singleton<PlayerCamera>.Instance.Cam.transform.rotation;
            Quaternion targetRot = Quaternion.Euler(rotation);
            float percentage = 0;
            // percentage is clamped at 1, so the last Lerp lands on targetRot and ends the loop;
            // the rotation read back may differ from it by rounding. Example: with a 1 s time at
            // 60 fps, percentage rises by about 0.0167 each frame.
            while(percentage < 1f)
            {
                // Yielding first means the rotation first changes on the next frame, using that
                // frame's deltaTime.
                yield return null;
                percentage += Time.deltaTime / this.CameraLerpToDirTime;
                if(percentage > 1)
                {
                    percentage = 1;
                }
                Singleton<PlayerCamera>.Instance.Cam.transform.rotation = Quaternion.Lerp(startRot, targetRot, percentage);
            }
        }

        private void PlayTrappedEnding()
        {
            Debug.Log("Playing Trapped End");
            MainTVRef.CurrentTape.AcceptedPromptOverrideRoutine = StartCoroutine(TrappedEndingRoutine());
        }

        /// <summary>
        /// Opens the trapdoor, plays the TV turn-off video and music, and shows the butcher scene
        /// while the player keeps control. Once the player enters the ending trigger, it fades to
        /// white, moves the camera to the butcher view, waits, then fades to black and loops.
        /// </summary>
        private IEnumerator TrappedEndingRoutine()
        {
            Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.TrappedEndingObtained, true);
            Singleton<SaveManager>.Instance.Save(true);
            Singleton<PuzzleManager>.Instance.DisableAllPuzzles();
            // The same three steps (force pause, clear TVIsPaused, make the TV unclickable) also
            // open the empty-attic routine.
            TVRef.ForcePauseTV(true, true);
            TVRef.TVIsPaused = false;
            TVRef.InteractClickable.SetClickable(false, false);
            Singleton<VideoManager>.Instance.PlayVideo(TurnOffVideo, loopInFull: false);
            // Sets an absolute world rotation, so the result does not depend on where the trapdoor
            // was.
            Trapdoor.transform.rotation = Quaternion.Euler(0f, 0f, -160f);
            TrapdoorWhiteout.gameObject.SetActive(true);
            AudioManager.PlaySFX(AtticMusicFmodEvent, attachedToTransform: AtticMusicTransform);
            MeatMan.SetActive(true);
            // Turns on the SwingingMeat component of every entry in Meats.
            for (int i = 0; i < Meats.Length; i++)
            {
                Meats[i].enabled = true;
            }
            // Polls each frame with no timeout; pausing stays possible until this loop ends.
            while(!PlayerEndingTrigger.IsPlayerInTrigger)
            {
                yield return null;
            }
            Singleton<MenuManager>.Instance.CanPause = false;
            AudioManager.SetGlobalParamater("attic", 0);
            yield return Singleton<PlayerCamera>.Instance.Fade(false, 2f, Color.white);
            // Drops any held object and stops the camera's zoom while the screen is white, so
            // neither is carried into the teleport.
            if(Singleton<PlayerInputController>.Instance.HeldObject != null)
            {
                Singleton<PlayerInputController>.Instance.DropHeldObject(false, true);
            }
            if(Singleton<PlayerCamera>.Instance.CameraIsZooming)
            {
                // StopAllCoroutines halts every coroutine on PlayerCamera, not only the zoom.
                Singleton<PlayerCamera>.Instance.StopAllCoroutines();
            }
            yield return new WaitForSeconds(TeleportDelay);
            Singleton<PlayerInputController>.Instance.ToggleMovement(false);
            // Parenting and then zeroing the local pose gives the camera exactly
            // TrappedEndCameraTransform's position and rotation.
            Singleton<PlayerCamera>.Instance.Cam.transform.parent = this.TrappedEndCameraTransform;
            Singleton<PlayerCamera>.Instance.Cam.transform.localPosition = Vector3.zero;
            Singleton<PlayerCamera>.Instance.Cam.transform.localRotation = Quaternion.identity;
            Singleton<PlayerInputController>.Instance.endingLookEnabled = true;
            // Sets the free-look clamp for the butcher view; nothing sets it back afterwards.
            Singleton<PlayerInputController>.Instance.EndCamClamp = 100f;
            AudioManager.PlaySFX(ButcherMusic);
            yield return Singleton<PlayerCamera>.Instance.Fade(true, 2f, Color.white);
            if(DorvodorSteamworks.Instance != null)
            {
                DorvodorSteamworks.Instance.UnlockAchievement("MEAT_END_ACHIEVEMENT_1_14");
            }
            // With default values the trapped ending lasts about 2 + 1 + 2 + 4 + 2 = 11 s from the
            // trigger, if each fade takes its given 2 s.
            yield return new WaitForSeconds(EndingTime);
            yield return Singleton<PlayerCamera>.Instance.Fade(false, 2f, Color.black);
            // MeatMan is hidden under the black fade, just before the loop.
            MeatMan.SetActive(false);
            Singleton<GameManager>.Instance.Loop(false, false);
        }

        private void PlayMonsterEnd()
        {
            Debug.Log("Playing Monster End");
            MainTVRef.CurrentTape.AcceptedPromptOverrideRoutine = StartCoroutine(MonsterEndingRoutine());
        }

        /// <summary>
        /// Saves the flag and locks pause, movement, buttons and cursor. It then plays the bang,
        /// turns the camera around, reveals the monster, and plays the door, backup, blink and
        /// monster clips before looping with no credits.
        /// </summary>
        private IEnumerator MonsterEndingRoutine()
        {
            Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.MonsterEndingObtained, true);
            Singleton<SaveManager>.Instance.Save(true);
            Singleton<PuzzleManager>.Instance.DisableAllPuzzles();
            Singleton<MenuManager>.Instance.CanPause = false;
            Singleton<PlayerInputController>.Instance.ToggleMovement(false);
            Singleton<PlayerCamera>.Instance.HideButtons();
            Singleton<CursorManager>.Instance.SetCursorVisible(false);

            AudioManager.PlaySFX(TrapdoorBang, attachedToTransform: Trapdoor.transform);
            // The video audio fade runs as its own coroutine and is not awaited.
            StartCoroutine(Singleton<VideoManager>.Instance.FadeVideoAudio(1));
            yield return Singleton<AnimationManager>.Instance.PlayAnimation(CameraTurnAround);
            MonsterRenderer.enabled = true;
            AudioManager.PlaySFX(TrapdoorBreak, attachedToTransform: Trapdoor.transform);
            AudioManager.PlaySFX(MonsterSounds, attachedToTransform: MonsterRenderer.transform);
            // These three clips start together without waiting; only MonsterEndingAnim is awaited,
            // so its length sets when the achievement and loop happen.
            Singleton<AnimationManager>.Instance.PlayAnimation(EndingDoorOpenAnim);
            Singleton<AnimationManager>.Instance.PlayAnimation(CameraBackup);
            Singleton<AnimationManager>.Instance.PlayAnimation(LightBlinkAnim);
            LightOutParticle.SetActive(true);
            // Assigning sharedMaterial swaps the renderer's material without creating a
            // per-renderer instance.
            LightMesh.sharedMaterial = LightOffMaterial;
            yield return Singleton<AnimationManager>.Instance.PlayAnimation(MonsterEndingAnim);
            // The achievement step is skipped when DorvodorSteamworks.Instance is null; the loop
            // still runs.
            if (DorvodorSteamworks.Instance != null)
            {
                DorvodorSteamworks.Instance.UnlockAchievement("MONSTER_END_ACHIEVEMENT_1_13");
            }
            Singleton<GameManager>.Instance.Loop(false, false);
        }

        private void PlayEmptyAtticEnd()
        {
            Debug.Log("Playing Empty End");
            MainTVRef.CurrentTape.AcceptedPromptOverrideRoutine = StartCoroutine(EmptyAtticEndingRoutine());
        }

		/// <summary>
		/// Saves the flag, shows the note, shuts off the TV, and hides the puzzles, props,
		/// holdables and desk light. It then opens the trapdoor and waits for the player at the
		/// trigger before fading to black and running the credits. Pause and movement are left on
		/// so the player can walk there.
		/// </summary>
		private IEnumerator EmptyAtticEndingRoutine()
		{
			Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.EmptyEndingObtained, true);
			Singleton<SaveManager>.Instance.Save(true);
            LeaveNote.SetActive(true);
			TVRef.ForcePauseTV(true, true);
            TVRef.TVIsPaused = false;
            TVRef.InteractClickable.SetClickable(false, false);
            Puzzles.SetActive(false);
            AtticProps.SetActive(false);
            // FindObjectsOfType returns only active objects by default, so every holdable still
            // active is hidden and already-inactive ones are left as they are.
            foreach(var holdable in GameObject.FindObjectsOfType<HoldableObject>())
            {
                holdable.gameObject.SetActive(false);
            }
            DeskLight.gameObject.SetActive(false);
            Trapdoor.transform.rotation = Quaternion.Euler(0f, 0f, -160f);
            // The trigger is switched on only here, so IsPlayerInTrigger is checked only after the
            // room is cleared.
            PlayerEndingTrigger.gameObject.SetActive(true);
            while(!PlayerEndingTrigger.IsPlayerInTrigger)
            {
                yield return null;
            }
            yield return Singleton<PlayerCamera>.Instance.Fade(false, 2f, Color.black);
            if(DorvodorSteamworks.Instance != null)
            {
                DorvodorSteamworks.Instance.UnlockAchievement("EMPTY_END_ACHIEVEMENT_1_15");
            }
            MenuSingleton<CreditsMenu>.Instance.gameObject.SetActive(true);
            yield return MenuSingleton<CreditsMenu>.Instance.StartCredits();
            Singleton<GameManager>.Instance.Loop(false, false);
        }

        private void PlayDemoEnding()
        {
            MainTVRef.CurrentTape.AcceptedPromptOverrideRoutine = StartCoroutine(DemoEndingRoutine());
        }

        /// <summary>
        /// Unlike the other routines, this one saves no ending flag and ends by setting up the save
        /// for a loop and reloading the "Attic" scene instead of calling GameManager.Loop.
        /// </summary>
        private IEnumerator DemoEndingRoutine()
        {
            Singleton<MenuManager>.Instance.CanPause = false;
            Singleton<PlayerInputController>.Instance.ToggleMovement(false);
            TrapdoorMoonlight.intensity = 8f;
            MainLight.intensity = 1f;
            LightMesh.enabled = false;
            yield return Singleton<AnimationManager>.Instance.PlayAnimation(EndingCameraTurnAnim);
            // The door animation runs alongside the hand animation, which is the one awaited.
            Singleton<AnimationManager>.Instance.PlayAnimation(EndingDoorOpenAnim);
            yield return Singleton<AnimationManager>.Instance.PlayAnimation(EndingHandAnim);
            // The view cuts to black at once, where the other endings fade over 2 s.
            Singleton<PlayerCamera>.Instance.CutToBlack();
            MenuSingleton<CreditsMenu>.Instance.gameObject.SetActive(true);
            yield return MenuSingleton<CreditsMenu>.Instance.StartCredits();
            Singleton<SaveManager>.Instance.SetupSaveForLoop(true);
            Singleton<SceneLoadManager>.Instance.LoadScene("Attic", true);
        }
    }
}
