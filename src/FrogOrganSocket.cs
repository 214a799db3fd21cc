/*
 * Runs one organ inside the frog. Each gut has to be clicked and released on itself to be cut.
 * When no gut remains clickable, the organ pops free and can be grabbed. Update then runs a
 * tether: a held organ follows the mouse against a pull back toward its anchor, shaking and
 * playing a louder stretch sound, until tetherBreakLength snaps it and ReleaseOrgan hands it,
 * enlarged, to the player. An organ that is not held is pulled back by a spring force. Reset puts
 * every gut, flag and transform back, using the pose captured on Start or on the first Reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using FMOD.Studio;

public class FrogOrganSocket : MonoBehaviour
{
    /// <summary>
    /// ReleaseOrgan calls this frog's BackButtonClicked to zoom the camera out.
    /// </summary>
    public Frog frog;

    /// <summary>
    /// Each gut's click-up goes to ClickOnGuts, subscribed in Start.
    /// </summary>
    public List<ClickableObject> guts = new List<ClickableObject>();
    /// <summary>
    /// Guts already cut; SetClickable keeps them off and Reset clears the list.
    /// </summary>
    public List<ClickableObject> cutGuts = new List<ClickableObject>();
    public GetUpProp organ;

    public float cameraDistancePlane = 2;

    [Header("Pull Physics")]
    public float maxOrganPullShake = 0.1f;
    public float maxUpwardPull = 0.5f;
    public float organHeight = 0.15f;

    /// <summary>
    /// popped is set once every gut is cut. released is set when the tether snaps. holdingOrgan is
    /// true while the organ is grabbed and Interact is held.
    /// </summary>
    [Header("States")]
    public bool popped = false;
    public bool released = false;

    public bool holdingOrgan = false;

    /// <summary>
    /// Distances from the anchor. Below tetherLength there is no pull back. maxTetherLength caps a
    /// held organ. At tetherBreakLength the organ snaps. The formulas divide by maxTetherLength -
    /// tetherLength and tetherBreakLength - maxTetherLength.
    /// </summary>
    [Header("Tether Physics")]
    public float tetherLength;
    public float maxTetherLength;
    public float tetherStrength;
    public float tetherMagnifier;
    public float tetherBreakLength;

    /// <summary>
    /// releaseZoomOutDelay is the longest ReleaseOrgan waits while Interact stays held; growScale
    /// multiplies the organ's scale when it is handed over.
    /// </summary>
    [Header("Miscellaneous")]
    public float popForce = 5;
    public float releaseZoomOutDelay = 1;
    public float growScale = 2;

    public EventReference cutGutSfx;
    public EventReference stretchSfx;
    public EventReference snapSfx;

    /// <summary>
    /// Created in ClickOnOrgan; Update sets its volume while the organ is held.
    /// </summary>
    EventInstance stretchSfxInstance;

    /// <summary>
    /// Turns the organ's physics off, subscribes the gut and organ clicks and records the organ's
    /// resting pose.
    /// </summary>
    void Start()
    {
        organ.TogglePhysics(false, true);

        for (int i = 0; i < guts.Count; i++)
        {
            guts[i].OnClickUpEvent += ClickOnGuts;
        }

        organ.Clickable.OnClickDownEvent += ClickOnOrgan;

        SetStartingTransform();
    }

    /// <summary>
    /// Stores the organ's local pose as it is when called; Reset restores it and Update uses the
    /// position to find the anchor.
    /// </summary>
    void SetStartingTransform()
    {
        startingPosition = organ.transform.localPosition;
        startingRotation = organ.transform.localRotation;
        originalScale = organ.transform.localScale;

        startingTransformSet = true;
    }

    /// <summary>
    /// Records which clickable the press started on, for ClickOnGuts. It subscribes only if the
    /// input controller exists when the socket is enabled.
    /// </summary>
    void OnEnable()
    {
        if (Singleton<PlayerInputController>.Instance)
        {
            Singleton<PlayerInputController>.Instance.onMouse1Down += SetCurrentClickable;
        }
    }

    void OnDisable()
    {
        if (Singleton<PlayerInputController>.Instance)
        {
            Singleton<PlayerInputController>.Instance.onMouse1Down -= SetCurrentClickable;
        }

        AudioManager.StopSFX(stretchSfx, true);
    }

    Vector3 originalScale;
    ClickableObject currentClickable;

    Vector3 startingPosition;
    Quaternion startingRotation;

    bool startingTransformSet = false;

    /// <summary>
    /// Rebuilds the socket from any state. ClickOnOrgan is added back only when released, because
    /// the snap in Update removed it; adding it in other states would subscribe it twice. The organ
    /// is re-parented here because ReleaseOrgan put it in the player's hand.
    /// </summary>
    public void Reset(bool clickable)
    {
        Debug.Log("Reset socket: " + transform.parent.name);

        if(!startingTransformSet)
        {
            SetStartingTransform();
        }

        if(released)
        {
            organ.Clickable.OnClickDownEvent += ClickOnOrgan;
        }

        popped = false;
        released = false;

        organ.gameObject.SetActive(true);
        organ.transform.SetParent(transform);

        organ.transform.localPosition = startingPosition;
        organ.transform.localRotation = startingRotation;
        // originalScale holds the scale from before ReleaseOrgan's growScale, so the grown organ
        // returns to its normal size.
        organ.transform.localScale = originalScale;

        // Reenable guts
        for (int i = 0; i < guts.Count; i++)
        {
            guts[i].gameObject.SetActive(true);
            // Blend shape 0 at 0 is the uncut look; ClickOnGuts sets it to 100.
            guts[i].GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 0);

            guts[i].SetClickable(true, true);
        }

        cutGuts.Clear();

        SetClickable(clickable);
        AudioManager.StopSFX(stretchSfx, true);
    }

    private void SetCurrentClickable(ClickableObject clickable)
    {
        currentClickable = clickable;
    }

    /// <summary>
    /// Uncut guts take the given state and cut guts are forced off. The organ's physics and click
    /// follow state only once popped and not yet released.
    /// </summary>
    public void SetClickable(bool state)
    {
        for (int i = 0; i < guts.Count; i++)
        {
            if (!cutGuts.Contains(guts[i]))
            {
                guts[i].SetClickable(state, true);
            }
            else
            {
                guts[i].SetClickable(false, true);
            }
        }

        if (!released)
        {
            organ.TogglePhysics(state && popped, true);
            organ.Clickable.SetClickable(state && popped, true);
        }
    }

    /// <summary>
    /// Drives the organ only after it pops: held, it follows the mouse; released, it drifts upward;
    /// otherwise a spring pulls it to the anchor.
    /// </summary>
    void Update()
    {
        if (popped)
        {
            // The organ's starting local offset is added directly to the socket's world position,
            // without rotation or scale.
            Vector3 tetherAnchorPosition = transform.position + startingPosition;

            if (holdingOrgan)
            {
                // Mouse depth is the camera-to-anchor distance minus half the organ height and
                // 0.01; with organHeight 0.15 that is 0.085 closer to the camera.
                Vector3 mousePos = GetMousePosition((tetherAnchorPosition - Camera.main.transform.position).magnitude - organHeight / 2 - 0.01f);
                Vector3 organPosition = organ.transform.position;

                Vector3 distToAnchor = tetherAnchorPosition - organPosition;
                Vector3 distToMouse = mousePos - organPosition;

                // Each frame the organ covers half the remaining gap to the mouse before the
                // tether is applied.
                organPosition += distToMouse * 0.5f;

                if (!released)
                {
                    // The break test uses the distance from before this frame's move.
                    if (distToAnchor.magnitude >= tetherBreakLength)
                    {
                        // On the snap frame the organ takes another half step toward the mouse.
                        organPosition += (mousePos - organPosition) / 2;

                        // Unsubscribed so a click cannot start holding again; Reset adds it back.
                        organ.Clickable.OnClickDownEvent -= ClickOnOrgan;

                        StartCoroutine(ReleaseOrgan());
                    }
                    else
                    {
                        float distanceRemaining = distToAnchor.magnitude - tetherLength;

                        if (distanceRemaining > 0)
                        {
                            // Pulls back by part of the overshoot. With tetherLength 0.2,
                            // maxTetherLength 0.4 and distance 0.3, the overshoot is 0.1, the
                            // factor is min(0.1 / 0.2 * 2, 0.5) = 0.5, and the organ moves 0.05
                            // toward the anchor. The factor reaches its 0.5 cap once the overshoot
                            // is a quarter of the gap between the two lengths.
                            organPosition += distToAnchor.normalized * distanceRemaining 
                                * Mathf.Min(distanceRemaining / (maxTetherLength - tetherLength) * 2f, 0.5f);

                            Vector3 distancePulled = organPosition - tetherAnchorPosition;

                            if (distancePulled.magnitude > maxTetherLength)
                            {
                                // The organ is clamped to maxTetherLength, then eased toward the
                                // mouse by a cubic that grows near the break. With break 0.6, max
                                // 0.4 and overshoot 0.1, it is 0.001 / 0.008 * 0.5 = 0.0625 of the
                                // way.
                                organPosition = tetherAnchorPosition + distancePulled.normalized * maxTetherLength;

                                Vector3 temporaryDistToMouse = mousePos - organPosition;

                                float interpoint = Mathf.Pow(distanceRemaining, 3) / Mathf.Pow(tetherBreakLength - maxTetherLength, 3);
                                interpoint *= 0.5f;

                                organPosition += temporaryDistToMouse * interpoint;
                            }

                            // Shake scales linearly with distance over tetherBreakLength, so it is
                            // at full maxOrganPullShake only at the break.
                            Vector3 randomTetherMovement = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
                            organPosition += randomTetherMovement * maxOrganPullShake * (distToAnchor.magnitude / tetherBreakLength);
                        }

                        // At half the break distance the stretch sound plays at half the global
                        // volume.
                        float sfxVolume = (distToAnchor.magnitude / tetherBreakLength) * AudioManager.Volume;
                        stretchSfxInstance.setVolume(sfxVolume);
                    }
                }
                else
                {
                    // After the snap, while ReleaseOrgan waits, the held organ drifts along the
                    // socket's up axis each frame.
                    organPosition += transform.up * maxUpwardPull * 0.2f;
                }

                organ.transform.position = organPosition;
            }
            else
            {
                if (!released)
                {
                    Vector3 distToAnchor = tetherAnchorPosition - organ.transform.position;
                    float distanceRemaining = distToAnchor.magnitude - tetherLength;

                    if (distToAnchor.magnitude > tetherLength)
                    {
                        // Spring force grows with the overshoot squared. An overshoot of 0.1 with
                        // tetherStrength 10 and tetherMagnifier 5 gives 0.1 * 10 * 0.1 * 5 = 0.5.
                        organ.HeldObjRigidbody.AddForce(distToAnchor.normalized * (distanceRemaining * tetherStrength * (distanceRemaining * tetherMagnifier)));

                        // Far beyond the break distance, the organ is teleported to the anchor
                        // with a tenth of its velocity.
                        if (distToAnchor.magnitude > tetherBreakLength * 1.5f + maxUpwardPull)
                        {
                            organ.HeldObjRigidbody.velocity /= 10;
                            organ.HeldObjRigidbody.position = tetherAnchorPosition;
                        }

                        // Damping takes 0.4 * deltaTime of the velocity off each frame while it
                        // overshoots.
                        Vector3 force = organ.HeldObjRigidbody.velocity * 0.4f;
                        organ.HeldObjRigidbody.velocity = organ.HeldObjRigidbody.velocity - force * Time.deltaTime;
                    }
                }
            }

            // Letting go of Interact before the snap ends the hold and hands the organ back to the
            // rigidbody.
            if (holdingOrgan && !released && !Singleton<PlayerInputController>.Instance.RewiredPlayer.GetButton((int)PlayerAction.Interact))
            {
                holdingOrgan = false;
                organ.HeldObjRigidbody.isKinematic = false;

                AudioManager.StopSFX(stretchSfx, true);
            }
        }
    }

    /// <summary>
    /// Sets released and plays the snap. It waits while Interact is held, for at most
    /// releaseZoomOutDelay seconds, then zooms the frog out. The organ's scale is saved as
    /// originalScale before it is enlarged, and the organ goes into the player's hand. holdRelease
    /// is set only if Interact is still down.
    /// </summary>
    IEnumerator ReleaseOrgan()
    {
        released = true;
        AudioManager.StopSFX(stretchSfx, true);

        AudioManager.PlaySFX(snapSfx, null, transform);

        float countdown = releaseZoomOutDelay;
        while(Singleton<PlayerInputController>.Instance.RewiredPlayer.GetButton((int)PlayerAction.Interact) && countdown > 0)
        {
            countdown -= Time.deltaTime;
            yield return null;
        }

        holdingOrgan = false;

        frog.BackButtonClicked();
        originalScale = organ.transform.localScale;
        organ.transform.localScale *= growScale;

        if (Singleton<PlayerInputController>.Instance.RewiredPlayer.GetButton((int)PlayerAction.Interact))
        {
            organ.holdRelease = true;
        }

        Singleton<PlayerInputController>.Instance.PutHoldableObjectIntoPlayersHand(organ, true);
    }

    /// <summary>
    /// A gut is cut only when the press, recorded through onMouse1Down, and the release land on
    /// that same gut.
    /// </summary>
    void ClickOnGuts(GameObject go)
    {
        if(currentClickable != null)
        {
            if (currentClickable.gameObject == go)
            {
                currentClickable.SetClickable(false, true);
                go.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 100);

                AudioManager.PlaySFX(cutGutSfx, null, transform);

                cutGuts.Add(currentClickable);

                CheckPopOrgan();
            }
        }
    }

    /// <summary>
    /// Pops when no gut reports CanClick, which depends on the clickable state and not on the
    /// cutGuts count. SetClickable(true) then enables the organ.
    /// </summary>
    void CheckPopOrgan()
    {
        bool allCut = true;
        for (int i = 0; i < guts.Count; i++)
        {
            if (guts[i].CanClick)
            {
                allCut = false;
            }
        }

        if (allCut)
        {
            popped = true;
            SetClickable(true);
        }
    }

    /// <summary>
    /// Kinematic with zero velocity so Update alone places the organ while it is held.
    /// </summary>
    void ClickOnOrgan(GameObject go)
    {
        holdingOrgan = true;
        organ.HeldObjRigidbody.isKinematic = true;
        organ.HeldObjRigidbody.velocity = Vector3.zero;

        stretchSfxInstance = AudioManager.PlaySFX(stretchSfx, null, transform);
    }

    // Gets the current mouse position at the specified
    // distance from the camera
    Vector3 GetMousePosition(float distance)
    {
        Vector3 mousePosition = Input.mousePosition;
        mousePosition.z = distance;

        mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);
        return mousePosition;
    }
}
