/*
 * Runs a tape-triggered monster cutscene and the toy-offering puzzle that follows it. A tape event
 * starts SpawnMonsterCoroutine, which moves the player to a fixed pose, plays the crawl clip and
 * then the idle clip, and re-enables the clickable. The clickable is only active while the held
 * item is in applicableToys, a rule enforced both by the held-item callback and by the click
 * handler. Clicking starts OnClickCoroutine: the toy is parked on a socket and RipToy runs
 * alongside. The wooly toy gives the good ending, which saves progress and opens the office door.
 * Any other toy gives the bad ending, which either returns to the title or loops the game.
 */
using FMODUnity;
using TalmeRa.Dorvodor.SecondGame;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * SUMMARY:
 * Puzzle script for Treasure Hunt
 */

public class TreasureHuntPuzzle : Resettable
{
    /// <summary>
    /// Index into PuzzleManager's Puzzles list, used to record this puzzle as solved, so it must be
    /// in range for that list.
    /// </summary>
    public int puzzleIndex;

    [Header("Refs")]
    public TapeEvent activeOnTapeEvent;
    public ClickableObject clickable;
    public HoldableObject woolyToy;
    public HoldableObject bearToy, chickenToy, cowToy;
    public GameObject woolyRipped, cowRipped, bearRipped, chickenRipped;
    public GameObject tape;

    [Header("Cutscene")]
    public GameObject monstermanda;
    public Transform audioSource, playerPosition, cameraSocket, toySocket;
    public Transform cowSocket, chickenSocket, bearSocket;

    [Header("Animations")]
    public Animator animator;
    public AnimationClip TVCrawlClip;
    public AnimationClip idleClip;
    public AnimationClip badEndClip;
    public AnimationClip goodEndClip;
    public EventReference crawlSfx;
    public EventReference idleSfx;
    public EventReference wrongToySfx;
    public EventReference rightToySfx;

    /// <summary>
    /// Items the player may offer. Holding any other item leaves the clickable disabled, and
    /// clicking with one does nothing.
    /// </summary>
    public List<HoldableObject> applicableToys;

    /// <summary>
    /// Subtitles are only read during the bad-ending branch, and are skipped entirely when no file
    /// is assigned.
    /// </summary>
    public TextAsset subtitleFile;
    public string subtitleCategory;

    public override bool Initialize()
    {
        // If the base initialization fails, no events are subscribed, so neither the cutscene nor
        // the clicks will ever fire.
        if (!base.Initialize()) return false;
        clickable.OnClickDownEvent += OnClick;
        PlayerInputController.Instance.OnHeldItemChanged += OnHeldItemChanged;
        activeOnTapeEvent.AddListener(SpawnMonster);

        return true;
    }

    void SpawnMonster()
    {
        Debug.Log("Spawn");
        StartCoroutine(SpawnMonsterCoroutine());
    }

    IEnumerator SpawnMonsterCoroutine()
    {
        //Play monstermanda sound and create TV crawl animation, then idle.
        //This is triggered by a tape event
        AudioManager.PlaySFX(crawlSfx,null,audioSource);

        //reset player and camera orientation
        var player = PlayerInputController.Instance;
        // Only x and z come from playerPosition, so the player keeps their current height; a
        // marker at (3, 5, 2) with the player at y 1 gives (3, 1, 2).
        player.transform.position = new Vector3(playerPosition.position.x, player.transform.position.y, playerPosition.position.z);

        var fwd = playerPosition.forward;
        // The vertical part is flattened so the player body turns only around the y axis and stays
        // upright.
        fwd.y = 0f;
        player.transform.forward = fwd;
        // Camera pitch comes from the marker's local x angle, with yaw and roll at zero, because
        // yaw is carried by the player transform set just above.
        PlayerCamera.Instance.camLocalRot = Quaternion.Euler(playerPosition.localEulerAngles.x, 0f, 0f);

        //toggle necessary things accordingly
        clickable.gameObject.SetActive(false);
        monstermanda.SetActive(true);

        //idle and spawn animation loop
        yield return AnimationManager.Instance.PlayAnimation(TVCrawlClip);
        // The idle clip is not awaited, so it keeps playing while the rest of the coroutine runs
        // on.
        AnimationManager.Instance.PlayAnimation(idleClip);

        //set to true once cutscene finished

        clickable.gameObject.SetActive(true);
        // The click state is re-evaluated here because the player may have switched items while
        // the cutscene was running.
        clickable.SetClickable(applicableToys.Contains(PlayerInputController.Instance.HeldObject));
        AudioManager.PlaySFX(idleSfx,null,audioSource);
    }

    void OnClick(GameObject go)
    {
        //make clickable only when the active object correct
        var activeObj = PlayerInputController.Instance.HeldObject;
        // Duplicates the SetClickable rule as a guard, so a click while holding a non-applicable
        // item starts nothing.
        if (!applicableToys.Contains(activeObj)) return;

        StartCoroutine(OnClickCoroutine());
    }

    IEnumerator OnClickCoroutine()
    {
        // Hides the clickable for the rest of the sequence, so it cannot start the coroutine a
        // second time.
        clickable.gameObject.SetActive(false);
        // Read before dropping, because the rest of the coroutine works on this local reference
        // rather than on the player's held object.
        var toy = PlayerInputController.Instance.HeldObject;
        PlayerInputController.Instance.DropHeldObject(true, false);

        //parent toy
        toy.TogglePhysics(false, true);
        // The cow, chicken and bear each have their own socket; the wooly toy and any other
        // applicable toy use toySocket.
        if (toy == cowToy)
        {
            toy.transform.position = cowSocket.position;
            toy.transform.rotation = cowSocket.rotation;
            toy.transform.parent = cowSocket;
        }
        else if (toy == chickenToy)
        {
            toy.transform.position = chickenSocket.position;
            toy.transform.rotation = chickenSocket.rotation;
            toy.transform.parent = chickenSocket;
        }
        else if (toy == bearToy)
        {
            toy.transform.position = bearSocket.position;
            toy.transform.rotation = bearSocket.rotation;
            toy.transform.parent= bearSocket;
        }
        else
        {
            toy.transform.position = toySocket.position;
            toy.transform.rotation = toySocket.rotation;
            toy.transform.parent = toySocket;
        }

        // Not awaited, so the ripping effect runs on its own timer while the ending animation
        // plays.
        StartCoroutine(RipToy(toy));

        float clipDuration = 0f;
        // The camera blends toward its target over one second, and t climbs from 0 to 1 during
        // that time.
        float totalEaseDuration = 1f;
        float easeDuration = 0f;

        GetUpInput.Instance.AwaitingInput = false;
        // The tape is completed before the outcome is known, so both endings count it as finished.
        TV.Instance.CurrentTape.CompleteTape();
        AudioManager.StopSFX(idleSfx);

        //idle and take toy animation loop
        if (toy == woolyToy)
        {
            //you win!
            clipDuration = goodEndClip.length;

            AudioManager.PlaySFX(rightToySfx,null,monstermanda.transform);
            AnimationManager.Instance.PlayAnimation(goodEndClip);

            PlayerInputController.Instance.ToggleMovement(false);
            PlayerCamera.Instance.Cam.transform.parent = null;

            var startPos = PlayerCamera.Instance.Cam.transform.position;
            var startRot = PlayerCamera.Instance.Cam.transform.rotation;

            // Runs for the clip's length in seconds; a 10-second clip at 60 fps takes about 600
            // frames.
            while (clipDuration > 0)
            {

                easeDuration += Time.deltaTime;

                if (easeDuration > totalEaseDuration)
                {
                    easeDuration = totalEaseDuration;
                }

                var t = easeDuration / totalEaseDuration;
                // The camera faces opposite to the socket's forward vector.
                var camRot = Quaternion.LookRotation(-cameraSocket.transform.forward);
                // Each frame lerps from the camera's current pose, so the motion eases in; once t
                // reaches 1, the camera sits exactly on the socket.
                PlayerCamera.Instance.Cam.transform.position = Vector3.Lerp(PlayerCamera.Instance.Cam.transform.position, cameraSocket.transform.position, t);
                PlayerCamera.Instance.Cam.transform.rotation = Quaternion.Lerp(PlayerCamera.Instance.Cam.transform.rotation, camRot, t);
                clipDuration -= Time.deltaTime;

                yield return null;
            }

            // The ease timer is reset so the return trip to the saved pose also takes one second.
            easeDuration = 0f;

            while (easeDuration < totalEaseDuration)
            {

                easeDuration += Time.deltaTime;

                if (easeDuration > totalEaseDuration)
                {
                    easeDuration = totalEaseDuration;
                }

                var t = easeDuration / totalEaseDuration;
                PlayerCamera.Instance.Cam.transform.position = Vector3.Lerp(PlayerCamera.Instance.Cam.transform.position, startPos, t);
                PlayerCamera.Instance.Cam.transform.rotation = Quaternion.Lerp(PlayerCamera.Instance.Cam.transform.rotation, startRot, t);
                yield return null;
            }

            // Final snap, so the camera ends exactly at the pose it had before the cutscene.
            PlayerCamera.Instance.Cam.transform.position = startPos;
            PlayerCamera.Instance.Cam.transform.rotation = startRot;
            PlayerCamera.Instance.Cam.transform.parent = PlayerCamera.Instance.transform;

            PlayerInputController.Instance.ToggleMovement(true);

            tape.SetActive(true);

            if (DorvodorSteamworks.Instance != null) DorvodorSteamworks.Instance.UnlockAchievement("PUPPET_ACHIEVEMENT_1_7");

            // Marks the puzzle solved and the door opened, then saves, before the office door is
            // set up from that data.
            SaveManager.Instance.Data.CurrentPuzzleSolved = true;
            SaveManager.Instance.Data.CurrentPuzzleSolvedTapeIndex = 0;
            SaveManager.Instance.Data.PreviousPuzzleSolvedTapeIndex = 0;
            SaveManager.Instance.Data.SetVariable(SaveVariables.DoorOpened, true);
            SaveManager.Instance.Data.AddSolvedPuzzle(Singleton<PuzzleManager>.Instance.Puzzles[puzzleIndex].Name);
            SaveManager.Instance.Save();
            GameManager.Instance.officeDoor.Setup();
            // Hides the monster's animated object once the good ending is finished.
            animator.gameObject.SetActive(false);
        }
        else
        {
            //wrong toys = instant death / bad ending, it plays fairly quickly
            clipDuration = badEndClip.length;

            AudioManager.PlaySFX(wrongToySfx,null,monstermanda.transform);
            AnimationManager.Instance.PlayAnimation(badEndClip);

            PlayerInputController.Instance.ToggleMovement(false);
            PlayerCamera.Instance.Cam.transform.parent = null;

            SRTParser subParser = null;
            SubtitleBlock subBlock = null;

            if (subtitleFile != null)
            {
                subParser = new SRTParser(subtitleFile);
            }

            // Time since the bad-ending clip started, used as the subtitle timestamp.
            float time = 0f;

            while (clipDuration > 0)
            {

                time += Time.deltaTime;
                easeDuration += Time.deltaTime;

                if (easeDuration > totalEaseDuration)
                {
                    easeDuration = totalEaseDuration;
                }

                var t = easeDuration / totalEaseDuration;
                var camRot = Quaternion.LookRotation(-cameraSocket.transform.forward);
                PlayerCamera.Instance.Cam.transform.position = Vector3.Lerp(PlayerCamera.Instance.Cam.transform.position, cameraSocket.transform.position, t);
                PlayerCamera.Instance.Cam.transform.rotation = Quaternion.Lerp(PlayerCamera.Instance.Cam.transform.rotation, camRot, t);

                if (subtitleFile != null)
                {
                    // Updated every frame, so the subtitle shown follows the elapsed time.
                    Singleton<CutsceneManager>.Instance.UpdateSubtitle(subParser, time, subBlock, this.subtitleCategory, subtitleFile.name);
                }

                clipDuration -= Time.deltaTime;

                yield return null;
            }

            if (DorvodorSteamworks.Instance != null) DorvodorSteamworks.Instance.UnlockAchievement("TOY_ENDING_ACHIEVEMENT_1_10");

            //whether to play the second ending (get hammer), or first ending (loop back)
            //check for hammer = second ending else first ending

            if (SaveManager.Instance.Data.GetBool(SaveVariables.HasHammer))
            {
                //end game and return to title
                VideoManager.Instance.SaveWatchedVideos();
                // Saves before cutting to black and loading the title scene.
                SaveManager.Instance.Save();
                PlayerCamera.Instance.CutToBlack();
                SceneLoadManager.Instance.GoToTitle();
            }
            else
            {
                // Records the toy ending before the loop restarts the run.
                SaveManager.Instance.Data.SetVariable(SaveVariables.ToyEndingObtained, true);
                GameManager.Instance.Loop(false, true);
                Debug.Log("Toy ending obtained. Reload scene");
            }

        }
    }

    public override void OnHeldItemChanged(HoldableObject item)
    {
        // Runs on every held-item change, including while the clickable object is hidden.
        clickable.SetClickable(applicableToys.Contains(item));
    }

    IEnumerator RipToy(HoldableObject item)
    {
        // Non-wooly toys are ripped after 14.7 seconds and the wooly toy after 20.7 seconds; the
        // original toy is then hidden and replaced by its ripped version.
        if (item != woolyToy)
        {
            yield return new WaitForSeconds(14.7f);
            GameObject sparks = null;
            if (item == bearToy)
            {
                // The fifth child of the ripped model is taken as the sparks particle system; the
                // chicken branch plays no sparks.
                sparks = bearRipped.transform.GetChild(4).gameObject;
                bearRipped.SetActive(true);
                bearRipped.GetComponent<Animator>().SetTrigger("Ripped");
                sparks.GetComponent<ParticleSystem>().Play();
            }
            else if (item == chickenToy)
            {
                chickenRipped.SetActive(true);
                chickenRipped.GetComponent<Animator>().SetTrigger("Ripped");
            }
            else
            {
                // Also handles any applicable toy that is not the bear, chicken or wooly toy,
                // which get the cow's ripped model.
                sparks = cowRipped.transform.GetChild(4).gameObject;
                cowRipped.SetActive(true);
                cowRipped.GetComponent<Animator>().SetTrigger("Ripped");
                sparks.GetComponent<ParticleSystem>().Play();
            }

            item.gameObject.SetActive(false);
        }
        else
        {
            yield return new WaitForSeconds(20.7f);
            var sparks = woolyRipped.transform.GetChild(4).gameObject;
            item.gameObject.SetActive(false);
            woolyRipped.SetActive(true);
            woolyRipped.GetComponent<Animator>().SetTrigger("Ripped");
            sparks.GetComponent<ParticleSystem>().Play();

        }
    }
}
