/*
 * Runs a demo scene's scripted sequence. Awake sets an FMOD parameter, plays the start sound,
 * records every light's intensity and wires the monster events. Finishing the end-puzzle tape
 * enables a trigger, and entering it spawns the monster, which holds the teaser tape. The player
 * can click the monster to take the tape; otherwise the monster grows angry twice and then throws
 * it. Playing the teaser tape starts a zoom that dims every recorded light and then loads the
 * Title scene. teaserTape, monsterClickable and boundingColliders are shared across these steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DemoManager : Singleton<DemoManager>
{
    public Title title;
    public TapeVideo teaserVideo;
    public TapeVideo titleScreenVideo;

    public GameObject titleButtons;

    public Transform titleCameraPosition;
    public FMODUnity.EventReference startFmodEvent;

    public float zoomDelay = 3.0f;
    public float zoomInDuration = 20.0f;
    public float zoomOutDuration = 10.0f;
    public float zoomAmount = 0.4f;
    public float postZoomDelay = 5.0f;
    /// <summary>
    /// Filled by GetLights with each light's starting intensity, which DemoZoom uses as the base
    /// for dimming.
    /// </summary>
    public List<LightInfo> lights = new List<LightInfo> ();

    [Header("MonsterManda")]
    public Animator monsterAnimator;
    public float timeUntilThrow = 30f;
    public HoldableObject teaserTape;
    public ClickableObject monsterClickable;
    public GameObject boundingColliders;
    public Transform throwPosition;

    public float throwForce = 45f;

    public AnimationEventHandler animationEventHandler;

    /// <summary>
    /// These names must match the monster animator's triggers and the animation events raised on
    /// animationEventHandler.
    /// </summary>
    public string ENABLE_TAPE_EVENT = "enableTape";
    public string ENTER_TRIGGER = "enter";
    public string ANGER_TRIGGER = "anger";
    public string ANGER2_TRIGGER = "anger2";
    public string THROW_TRIGGER = "throw";
    public string EXIT_TRIGGER = "exit";
    public float breakCeilingAnimationDuration = 8f;

    public PlayerTrigger startMonsterTrigger;
    public TapeEvent startTeaserTapeEvent;
    public TapeEvent endPuzzleTapeEvent;

    public FMODUnity.EventReference burstThroughFmodEvent;
    public FMODUnity.EventReference angryShake1FmodEvent;
    public FMODUnity.EventReference angryShake2FmodEvent;
    public FMODUnity.EventReference throwTapeFmodEvent;
    public FMODUnity.EventReference retractFmodEvent;

    public FMODUnity.StudioEventEmitter ventEventEmitter;

    public Rigidbody ventCover;
    public Vector3 ventForce;
    public Vector3 ventRotation;

    public Transform sfxSource;

    private void Awake()
    {
        // Sets the global FMOD parameter "amb main" to 0 before the start sound plays.
        FMODUnity.RuntimeManager.StudioSystem.setParameterByName("amb main", 0);

        AudioManager.PlaySFX(startFmodEvent, null);

        GetLights();

        SetupMonster();
    }

    /// <summary>
    /// Waits for a W key press, then spawns the monster.
    /// </summary>
    IEnumerator TestSpawnMonster()
    {
        yield return new WaitUntil(() => Input.GetKeyDown(KeyCode.W));
        StartCoroutine(SpawnMonster());
    }

    /// <summary>
    /// The tape starts hidden, without physics and unclickable. It only appears when the monster
    /// animation raises ENABLE_TAPE_EVENT. OnDestroy removes the handler, listener and trigger
    /// subscriptions made here.
    /// </summary>
    private void SetupMonster()
    {
        boundingColliders.SetActive(false);

        teaserTape.Clickable.SetClickable(false, true);
        teaserTape.TogglePhysics(false, true);
        teaserTape.gameObject.SetActive(false);

        monsterClickable.SetClickable(false, true);
        monsterClickable.OnClickDownEvent += TakeTape;

        animationEventHandler.AddTrigger(ENABLE_TAPE_EVENT, EnableTeaserTape);

        endPuzzleTapeEvent.AddListener(EnableStartMonsterTrigger);
        startTeaserTapeEvent.AddListener(StartZoom);

        startMonsterTrigger.onPlayerEnterTrigger += StartMonster;
        startMonsterTrigger.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        animationEventHandler.RemoveTrigger(ENABLE_TAPE_EVENT, EnableTeaserTape);
        endPuzzleTapeEvent.RemoveListener(EnableStartMonsterTrigger);
        startTeaserTapeEvent.RemoveListener(StartZoom);
        startMonsterTrigger.onPlayerEnterTrigger -= StartMonster;
    }

    private void EnableTeaserTape()
    {
        teaserTape.gameObject.SetActive(true);
    }

    private void EnableStartMonsterTrigger()
    {
        startMonsterTrigger.gameObject.SetActive(true);
    }

    private void StartZoom()
    {
        StartCoroutine(DemoZoom());
    }

    /// <summary>
    /// Deactivating the trigger keeps further entries from spawning the monster again.
    /// </summary>
    private void StartMonster()
    {
        StartCoroutine(SpawnMonster());
        startMonsterTrigger.gameObject.SetActive(false);
    }

    /// <summary>
    /// Detaches the tape first, then feeds it a click so the normal pick-up path runs. holdRelease
    /// is set after that click.
    /// </summary>
    private void TakeTape(GameObject go)
    {
        RemoveTapeFromMonster();

        teaserTape.Event_OnClick(teaserTape.gameObject);
        teaserTape.holdRelease = true;
    }

    /// <summary>
    /// Unparents both the tape and its respawn point, so the respawn position stays where the
    /// monster was instead of following the animated monster.
    /// </summary>
    private void RemoveTapeFromMonster()
    {
        // Release tape
        teaserTape.transform.parent = null;
        teaserTape.defaultRespawnPosition.parent = null;

        // Untoggle monster
        teaserTape.TogglePhysics(true, true);
        teaserTape.Clickable.SetClickable(true, false);
        monsterClickable.SetClickable(false, true);

        boundingColliders.SetActive(false);
    }

    /// <summary>
    /// The vent cover becomes dynamic and gets the configured velocity and spin. After the
    /// ceiling-break time the monster becomes clickable and MonsterIdle runs in parallel. This
    /// coroutine keeps waiting until the cover comes to rest, then freezes it and disables its
    /// collider.
    /// </summary>
    private IEnumerator SpawnMonster()
    {
        boundingColliders.SetActive(true);

        AudioManager.PlaySFX(burstThroughFmodEvent, null, sfxSource);

        ventCover.isKinematic = false;

        ventCover.velocity = ventForce;
        ventCover.angularVelocity = ventRotation;

        Singleton<AnimationManager>.Instance.PlayAnimation(monsterAnimator, ENTER_TRIGGER);

        yield return new WaitForSeconds(breakCeilingAnimationDuration);

        Debug.Log("CLICKABLE");
        monsterClickable.SetClickable(true, true);

        StartCoroutine(MonsterIdle());

        while (!ventCover.IsSleeping())
        {
            yield return null;
        }

        ventCover.isKinematic = true;
        ventCover.GetComponent<Collider>().enabled = false;
    }

    /// <summary>
    /// Escalates in thirds of timeUntilThrow. With 30 s, patience 1 plays anger at 10 s, patience 2
    /// plays anger2 at 20 s, and at 30 s the throw branch runs. Because the throw check comes
    /// first, patience 3 never indexes past the two-entry arrays.
    /// </summary>
    public IEnumerator MonsterIdle()
    {
        Coroutine monsterAnimationCoroutine = null;

        float timePassed = 0f;
        float patience = 1f;

        string[] triggers = { ANGER_TRIGGER, ANGER2_TRIGGER };
        FMODUnity.EventReference[] sfx = { angryShake1FmodEvent, angryShake2FmodEvent };

        while (timePassed < timeUntilThrow)
        {
            // Holding the teaser tape ends the wait early. The anger animation is stopped on
            // AnimationManager, because it started that coroutine, and the monster retracts.
            if (Singleton<PlayerInputController>.Instance.HeldObject == teaserTape)
            {
                if (monsterAnimationCoroutine != null)
                {
                    Singleton<AnimationManager>.Instance.StopCoroutine(monsterAnimationCoroutine);
                }

                AudioManager.PlaySFX(retractFmodEvent, null, sfxSource);
                Singleton<AnimationManager>.Instance.PlayAnimation(monsterAnimator, EXIT_TRIGGER);
                boundingColliders.SetActive(false);
                break;
            }

            timePassed += Time.deltaTime;

            if (timePassed >= timeUntilThrow)
            {
                monsterClickable.SetClickable(false, true);

                AudioManager.PlaySFX(throwTapeFmodEvent, null, sfxSource);
                Singleton<AnimationManager>.Instance.PlayAnimation(monsterAnimator, THROW_TRIGGER);

                // Waits 4.2 s for the throw animation before releasing the tape. The tape is then
                // placed at throwPosition and given an impulse of throwForce along its forward
                // axis.
                yield return new WaitForSeconds(4.2f);

                RemoveTapeFromMonster();

                teaserTape.transform.position = throwPosition.transform.position;
                teaserTape.transform.rotation = throwPosition.transform.rotation;
                teaserTape.HeldObjRigidbody.AddForce(throwPosition.transform.forward * throwForce, ForceMode.Impulse);

                Debug.Log("throw");
                break;
            }
            else if (timePassed >= timeUntilThrow * (patience / 3f))
            {
                monsterAnimationCoroutine = Singleton<AnimationManager>.Instance.PlayAnimation(monsterAnimator, triggers[(int)patience - 1]);
                AudioManager.PlaySFX(sfx[(int)patience - 1], null, sfxSource);
                patience++;
            }

            yield return null;
        }
    }

    private void GetLights()
    {
        // FindObjectsOfType returns only active Light components, so lights enabled later are not
        // dimmed.
        var sceneLights = FindObjectsOfType<Light>();

        foreach (var light in sceneLights)
        {
            LightInfo info = new LightInfo { light = light, intensity = light.intensity };
            lights.Add(info);
        }
    }

    /// <summary>
    /// Destroys the vent sound emitter, waits zoomDelay, then moves the camera forward by
    /// zoomAmount over zoomInDuration. Lights dim twice as fast as the zoom: with a 20 s zoom they
    /// are at 50% at 5 s and off from 10 s. After postZoomDelay it flags Title.doDemoZoom, plays
    /// the blue-screen video and loads Title.
    /// </summary>
    public IEnumerator DemoZoom()
    {
        Camera cam = Singleton<PlayerCamera>.Instance.Cam;

        Destroy(ventEventEmitter.gameObject);

        yield return new WaitForSeconds(zoomDelay);

        Vector3 startPos = cam.transform.position;
        // The target is fixed from the camera pose at the start, so the zoom is a straight move
        // along the initial view direction.
        Vector3 targetZoom = cam.transform.position + cam.transform.forward * zoomAmount;

        float duration = 0;
        
        while(duration < zoomInDuration)
        {
            cam.transform.position = Vector3.Lerp(startPos, targetZoom, duration / zoomInDuration);
            duration += Time.deltaTime;

            for (int i = 0; i < lights.Count; ++i)
            {
                lights[i].light.intensity = lights[i].intensity * (1 - Mathf.Min(duration*2 / zoomInDuration, 1));
            }
            
            yield return null;
        }

        yield return new WaitForSeconds(postZoomDelay);
        Title.doDemoZoom = true;

        Singleton<VideoManager>.Instance.PlayVideo(TV.Instance.BlueScreenVideo);

        yield return null;

        // The scene loads in the background but does not activate until one second later, when
        // allowSceneActivation is set back to true.
        AsyncOperation async = SceneManager.LoadSceneAsync("Title");
        async.allowSceneActivation = false;

        yield return new WaitForSeconds(1f);

        async.allowSceneActivation = true;
    }
}
