/*
 * Runs a two-track bead puzzle in which clicking a bead slides it and, depending on which bead it
 * is, pushes or pulls other beads on the same track. Update raycasts from the main camera on each
 * left-button press, matches the hit collider's name to one of ten beads, calls Interact, and then
 * flips that bead's Animator bool if its lock flag allows. Each bead a click can change has its
 * CanBeadNNMove flag cleared and a WaitForBeadNN coroutine started that sets the flag back after
 * four seconds, so clicks on a locked bead change nothing. Beads 01 to 04 form the blue track and
 * 05 to 10 the green one, and the Animator bools are the only record of where each bead sits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BeadMaze : LibraryProp
{
    /// <summary>
    /// Animator on this same GameObject, fetched in Start. Its MoveBead01 to MoveBead10 bool
    /// parameters hold each bead's position, with true meaning forward, and every decision in
    /// Update reads them back with GetBool rather than keeping a copy here.
    /// </summary>
    private Animator ac_beads;
    /// <summary>
    /// Maximum raycast distance in world units, fixed to 5.5 in Start, so a click on a bead farther
    /// than that from the camera hits nothing and changes nothing.
    /// </summary>
    private float InteractRange;
    /// <summary>
    /// Per-bead lock flags, where true means a click on that bead may move it. Update clears a flag
    /// whenever a click changes or could change that bead, and the matching WaitForBead coroutine
    /// sets it back four seconds later. Though public, Start overwrites any value set on them
    /// before it runs.
    /// </summary>
    public bool CanBead01Move;
    public bool CanBead02Move;
    public bool CanBead03Move;
    public bool CanBead04Move;

    /// <summary>
    /// Lock flags for the green beads 05 to 10, following the same rules as the blue ones; only
    /// clicks on green beads ever clear them, so the two tracks never lock each other.
    /// </summary>
    public bool CanBead05Move;
    public bool CanBead06Move;
    public bool CanBead07Move;
    public bool CanBead08Move;
    public bool CanBead09Move;
    public bool CanBead10Move;

    /// <summary>
    /// blueTrack plays for changes to beads 01 to 04, greenTrack for 05 to 10, each at this
    /// object's transform and once for every bool that actually changes, so a click that moves
    /// three beads plays three overlapping sounds.
    /// </summary>
    public FMODUnity.EventReference blueTrack;
    public FMODUnity.EventReference greenTrack;
    /// <summary>
    /// Caches the Animator and unlocks every bead; it does not touch the Animator bools, so the
    /// beads start from the controller's default parameter values.
    /// </summary>
    private void Start()
    {
        ac_beads = this.gameObject.GetComponent<Animator>();

        InteractRange = 5.5f;
        CanBead01Move = true;
        CanBead02Move = true;
        CanBead03Move = true;
        CanBead04Move = true;

        CanBead05Move = true;
        CanBead06Move = true;
        CanBead07Move = true;
        CanBead08Move = true;
        CanBead09Move = true;
        CanBead10Move = true;
    }
    /// <summary>
    /// Runs the bead logic only on the frame the left button goes down, so holding the button does
    /// nothing more.
    /// </summary>
    void Update()
    {
        RaycastHit hit;
        // The ray stops at the closest collider within range, so anything between the camera and a
        // bead takes the click instead, and nothing happens without a main camera.
        if (Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, InteractRange))
        {
            //Blue track
            if (hit.collider.name == "S_Bead_01")
            {
                // Interact runs on every hit on this bead, before the lock check, so it happens
                // even when the bead is still locked and the click changes nothing.
                Interact();
                // Bead 01 forward sets 02 forward and pulls 03 and 04 back, then locks all four
                // blue beads. Example: all back, click 01, and 01 and 02 end forward with 03 and
                // 04 still back, two sounds, and every blue click ignored for the next four
                // seconds.
                if (!ac_beads.GetBool("MoveBead01") && CanBead01Move)
                {
                    //End of chain
                    if (!ac_beads.GetBool("MoveBead02"))
                    {
                        ac_beads.SetBool("MoveBead02", true);
                        AudioManager.PlaySFX(blueTrack, null, this.transform);
                    }
                    //Middle of chain
                    if (ac_beads.GetBool("MoveBead03"))
                    {
                        ac_beads.SetBool("MoveBead03", false);
                        AudioManager.PlaySFX(blueTrack, null, this.transform);
                    }
                    if (ac_beads.GetBool("MoveBead04"))
                    {
                        ac_beads.SetBool("MoveBead04", false);
                        AudioManager.PlaySFX(blueTrack, null, this.transform);
                    }
                    // Clearing CanBead01Move here is what keeps the following if, which is not an
                    // else, from also running on this click; without it bead 01 would go forward
                    // and straight back in one click.
                    CanBead01Move = false;
                    CanBead02Move = false;
                    CanBead03Move = false;
                    CanBead04Move = false;
                    ac_beads.SetBool("MoveBead01", true);
                    AudioManager.PlaySFX(blueTrack, null, this.transform);
                    // Each locked bead needs its own WaitForBead routine, since each routine
                    // restores only its own flag; a bead locked here without one would stay
                    // locked.
                    StartCoroutine(WaitForBead01());
                    StartCoroutine(WaitForBead02());
                    StartCoroutine(WaitForBead03());
                    StartCoroutine(WaitForBead04());
                }
                // Bead 01 back moves and locks only itself; the other blue beads keep their
                // positions and stay clickable.
                if (ac_beads.GetBool("MoveBead01") && CanBead01Move)
                {
                    CanBead01Move = false;
                    ac_beads.SetBool("MoveBead01", false);
                    AudioManager.PlaySFX(blueTrack, null, this.transform);
                    StartCoroutine(WaitForBead01());
                }
            }
            // The name checks are separate ifs, but every name is different, so one click runs at
            // most one bead's block.
            if (hit.collider.name == "S_Bead_02")
            {
                Interact();
                // Bead 02 forward pulls 03 and 04 back but leaves 01 untouched and unlocked, so 01
                // can still be clicked during the four-second wait.
                if (!ac_beads.GetBool("MoveBead02") && CanBead02Move)
                {
                    //Middle chain
                    if (ac_beads.GetBool("MoveBead03"))
                    {
                        ac_beads.SetBool("MoveBead03", false);
                        AudioManager.PlaySFX(blueTrack, null, this.transform);
                    }
                    if (ac_beads.GetBool("MoveBead04"))
                    {
                        ac_beads.SetBool("MoveBead04", false);
                        AudioManager.PlaySFX(blueTrack, null, this.transform);
                    }
                    CanBead02Move = false;
                    CanBead03Move = false;
                    CanBead04Move = false;
                    ac_beads.SetBool("MoveBead02", true);
                    AudioManager.PlaySFX(blueTrack, null, this.transform);
                    StartCoroutine(WaitForBead02());
                    StartCoroutine(WaitForBead03());
                    StartCoroutine(WaitForBead04());
                } else if (ac_beads.GetBool("MoveBead02") && CanBead02Move)
                {
                    //Done chain
                    if (ac_beads.GetBool("MoveBead01"))
                    {
                        ac_beads.SetBool("MoveBead01", false);
                        AudioManager.PlaySFX(blueTrack, null, this.transform);
                    }
                    // Bead 02 back also pulls 01 back and locks only 01 and 02, leaving 03 and 04
                    // free.
                    CanBead02Move = false;
                    CanBead01Move = false;
                    ac_beads.SetBool("MoveBead02", false);
                    AudioManager.PlaySFX(blueTrack, null, this.transform);
                    StartCoroutine(WaitForBead02());
                    StartCoroutine(WaitForBead01());
                }
            }
            if (hit.collider.name == "S_Bead_03")
            {
                Interact();
                // Bead 03 forward pulls 02 and 01 back and locks 01 to 03; 04 is neither changed
                // nor locked.
                if (!ac_beads.GetBool("MoveBead03") && CanBead03Move)
                {
                    //First chain
                    if (ac_beads.GetBool("MoveBead02"))
                    {
                        ac_beads.SetBool("MoveBead02", false);
                        AudioManager.PlaySFX(blueTrack, null, this.transform);
                    }
                    if (ac_beads.GetBool("MoveBead01"))
                    {
                        ac_beads.SetBool("MoveBead01", false);
                        AudioManager.PlaySFX(blueTrack, null, this.transform);
                    }
                    CanBead03Move = false;
                    CanBead01Move = false;
                    CanBead02Move = false;
                    ac_beads.SetBool("MoveBead03", true);
                    AudioManager.PlaySFX(blueTrack, null, this.transform);
                    StartCoroutine(WaitForBead03());
                    StartCoroutine(WaitForBead01());
                    StartCoroutine(WaitForBead02());
                } else if (ac_beads.GetBool("MoveBead03") && CanBead03Move)
                {
                    //Middle chain
                    if (ac_beads.GetBool("MoveBead04"))
                    {
                        ac_beads.SetBool("MoveBead04", false);
                        AudioManager.PlaySFX(blueTrack, null, this.transform);
                    }
                    // Bead 03 back also pulls 04 back, and only 03 and 04 are locked.
                    CanBead03Move = false;
                    CanBead04Move = false;
                    ac_beads.SetBool("MoveBead03", false);
                    AudioManager.PlaySFX(blueTrack, null, this.transform);
                    StartCoroutine(WaitForBead03());
                    StartCoroutine(WaitForBead04());
                }
            }
            if (hit.collider.name == "S_Bead_04")
            {
                Interact();
                // Bead 04 forward mirrors bead 01: it pushes 03 forward, pulls 02 and 01 back and
                // locks the whole blue track. Example: 01 and 02 forward, 03 and 04 back, click
                // 04, and 03 and 04 end forward with 01 and 02 back, four sounds.
                if (!ac_beads.GetBool("MoveBead04") && CanBead04Move)
                {
                    //Start of the chain
                    if (!ac_beads.GetBool("MoveBead03"))
                    {
                        ac_beads.SetBool("MoveBead03", true);
                        AudioManager.PlaySFX(blueTrack, null, this.transform);
                    }
                    //Middle of chain
                    if (ac_beads.GetBool("MoveBead02"))
                    {
                        ac_beads.SetBool("MoveBead02", false);
                        AudioManager.PlaySFX(blueTrack, null, this.transform);
                    }
                    if (ac_beads.GetBool("MoveBead01"))
                    {
                        ac_beads.SetBool("MoveBead01", false);
                        AudioManager.PlaySFX(blueTrack, null, this.transform);
                    }
                    CanBead04Move = false;
                    CanBead01Move = false;
                    CanBead02Move = false;
                    CanBead03Move = false;
                    ac_beads.SetBool("MoveBead04", true);
                    AudioManager.PlaySFX(blueTrack, null, this.transform);
                    StartCoroutine(WaitForBead04());
                    StartCoroutine(WaitForBead01());
                    StartCoroutine(WaitForBead02());
                    StartCoroutine(WaitForBead03());
                } else if (ac_beads.GetBool("MoveBead04") && CanBead04Move)
                {
                    // Bead 04 back moves and locks only itself.
                    CanBead04Move = false;
                    ac_beads.SetBool("MoveBead04", false);
                    AudioManager.PlaySFX(blueTrack, null, this.transform);
                    StartCoroutine(WaitForBead04());
                }
            }
            //GREEN track
            if (hit.collider.name == "S_Bead_05")
            {
                Interact();
                // Bead 05 forward pushes 07 forward and pulls 08, 09 and 10 back; bead 06 is
                // neither changed nor locked by this move.
                if (!ac_beads.GetBool("MoveBead05") && CanBead05Move)
                {
                    //End of chain
                    if (!ac_beads.GetBool("MoveBead07"))
                    {
                        ac_beads.SetBool("MoveBead07", true);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    //Middle of chain
                    if (ac_beads.GetBool("MoveBead08"))
                    {
                        ac_beads.SetBool("MoveBead08", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    if (ac_beads.GetBool("MoveBead09"))
                    {
                        ac_beads.SetBool("MoveBead09", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    if (ac_beads.GetBool("MoveBead10"))
                    {
                        ac_beads.SetBool("MoveBead10", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    // As with bead 01, clearing CanBead05Move before the following plain if stops
                    // its reverse branch from firing on the same click.
                    CanBead05Move = false;
                    CanBead07Move = false;
                    CanBead08Move = false;
                    CanBead09Move = false;
                    CanBead10Move = false;
                    ac_beads.SetBool("MoveBead05", true);
                    AudioManager.PlaySFX(greenTrack, null, this.transform);
                    StartCoroutine(WaitForBead05());
                    StartCoroutine(WaitForBead07());
                    StartCoroutine(WaitForBead08());
                    StartCoroutine(WaitForBead09());
                    StartCoroutine(WaitForBead10());
                }
                // Bead 05 back also pulls 06 back and locks only 05 and 06, leaving 07 to 10 as
                // they are.
                if (ac_beads.GetBool("MoveBead05") && CanBead05Move)
                {
                    if (ac_beads.GetBool("MoveBead06"))
                    {
                        ac_beads.SetBool("MoveBead06", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform); ;
                    }
                    CanBead05Move = false;
                    CanBead06Move = false;
                    ac_beads.SetBool("MoveBead05", false);
                    AudioManager.PlaySFX(greenTrack, null, this.transform); ;
                    StartCoroutine(WaitForBead05());
                    StartCoroutine(WaitForBead06());
                }
            }
            if (hit.collider.name == "S_Bead_06")
            {
                Interact();
                // Bead 06 forward leaves 05, 06 and 07 forward and 08, 09 and 10 back, and locks
                // the whole green track. Example: all back, click 06, and 07, 05 and 06 go forward
                // with three sounds; 08 to 10 are already back and make none.
                if (!ac_beads.GetBool("MoveBead06") && CanBead06Move)
                {
                    //End of chain
                    if (ac_beads.GetBool("MoveBead08"))
                    {
                        ac_beads.SetBool("MoveBead08", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    if (ac_beads.GetBool("MoveBead09"))
                    {
                        ac_beads.SetBool("MoveBead09", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    if (ac_beads.GetBool("MoveBead10"))
                    {
                        ac_beads.SetBool("MoveBead10", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    //Middle of chain
                    if (!ac_beads.GetBool("MoveBead07"))
                    {
                        ac_beads.SetBool("MoveBead07", true);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    if (!ac_beads.GetBool("MoveBead05"))
                    {
                        ac_beads.SetBool("MoveBead05", true);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    CanBead08Move = false;
                    CanBead09Move = false;
                    CanBead10Move = false;
                    CanBead07Move = false;
                    CanBead05Move = false;
                    CanBead06Move = false;
                    ac_beads.SetBool("MoveBead06", true);
                    AudioManager.PlaySFX(greenTrack, null, this.transform);
                    StartCoroutine(WaitForBead08());
                    StartCoroutine(WaitForBead09());
                    StartCoroutine(WaitForBead10());
                    StartCoroutine(WaitForBead05());
                    StartCoroutine(WaitForBead06());
                    StartCoroutine(WaitForBead07());
                } else if (ac_beads.GetBool("MoveBead06") && CanBead06Move)
                {
                    // Bead 06 back moves and locks only itself.
                    CanBead06Move = false;
                    ac_beads.SetBool("MoveBead06", false);
                    AudioManager.PlaySFX(greenTrack, null, this.transform);
                    StartCoroutine(WaitForBead06());
                }
            }
            if (hit.collider.name == "S_Bead_07")
            {
                Interact();
                // Pushing bead 07 forward pulls 08, 09 and 10 back; moving it back takes 05 and 06
                // back too.
                if (!ac_beads.GetBool("MoveBead07") && CanBead07Move)
                {
                    //End of chain
                    if (ac_beads.GetBool("MoveBead08"))
                    {
                        ac_beads.SetBool("MoveBead08", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    if (ac_beads.GetBool("MoveBead09"))
                    {
                        ac_beads.SetBool("MoveBead09", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    if (ac_beads.GetBool("MoveBead10"))
                    {
                        ac_beads.SetBool("MoveBead10", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    // Bead 07 forward locks 07 to 10 only; 05 and 06, which it never changes, stay
                    // clickable.
                    CanBead08Move = false;
                    CanBead09Move = false;
                    CanBead10Move = false;
                    CanBead07Move = false;
                    ac_beads.SetBool("MoveBead07", true);
                    AudioManager.PlaySFX(greenTrack, null, this.transform);
                    StartCoroutine(WaitForBead08());
                    StartCoroutine(WaitForBead09());
                    StartCoroutine(WaitForBead10());
                    StartCoroutine(WaitForBead07());
                } else if (ac_beads.GetBool("MoveBead07") && CanBead07Move)
                {
                    if (ac_beads.GetBool("MoveBead05"))
                    {
                        ac_beads.SetBool("MoveBead05", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    if (ac_beads.GetBool("MoveBead06"))
                    {
                        ac_beads.SetBool("MoveBead06", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    // Moving 07 back locks 05 to 07 only, so 08 to 10 stay clickable.
                    CanBead05Move = false;
                    CanBead06Move = false;
                    CanBead07Move = false;
                    ac_beads.SetBool("MoveBead07", false);
                    AudioManager.PlaySFX(greenTrack, null, this.transform);
                    StartCoroutine(WaitForBead05());
                    StartCoroutine(WaitForBead06());
                    StartCoroutine(WaitForBead07());
                }
            }
            if (hit.collider.name == "S_Bead_08")
            {
                Interact();
                // Bead 08 forward pulls 05, 06 and 07 back and pushes 09 and 10 forward, the
                // reverse of bead 06's forward move, and locks the whole green track.
                if (!ac_beads.GetBool("MoveBead08") && CanBead08Move)
                {
                    //Middle chain
                    if (ac_beads.GetBool("MoveBead05"))
                    {
                        ac_beads.SetBool("MoveBead05", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    if (ac_beads.GetBool("MoveBead06"))
                    {
                        ac_beads.SetBool("MoveBead06", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    if (ac_beads.GetBool("MoveBead07"))
                    {
                        ac_beads.SetBool("MoveBead07", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    //End chain
                    if (!ac_beads.GetBool("MoveBead09"))
                    {
                        ac_beads.SetBool("MoveBead09", true);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    if (!ac_beads.GetBool("MoveBead10"))
                    {
                        ac_beads.SetBool("MoveBead10", true);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    CanBead05Move = false;
                    CanBead06Move = false;
                    CanBead07Move = false;
                    CanBead08Move = false;
                    CanBead09Move = false;
                    CanBead10Move = false;
                    ac_beads.SetBool("MoveBead08", true);
                    AudioManager.PlaySFX(greenTrack, null, this.transform);
                    StartCoroutine(WaitForBead05());
                    StartCoroutine(WaitForBead06());
                    StartCoroutine(WaitForBead07());
                    StartCoroutine(WaitForBead08());
                    StartCoroutine(WaitForBead09());
                    StartCoroutine(WaitForBead10());
                } else if (ac_beads.GetBool("MoveBead08") && CanBead08Move)
                {
                    //End of chain
                    CanBead08Move = false;
                    // Bead 08 back moves and locks only itself; 09 and 10 keep their positions.
                    ac_beads.SetBool("MoveBead08", false);
                    AudioManager.PlaySFX(greenTrack, null, this.transform);
                    StartCoroutine(WaitForBead08());
                }
            }
            if (hit.collider.name == "S_Bead_09")
            {
                Interact();
                // Bead 09 forward pulls 05, 06 and 07 back and pushes 10 forward; 08 keeps its
                // position and stays unlocked.
                if (!ac_beads.GetBool("MoveBead09") && CanBead09Move)
                {
                    if (ac_beads.GetBool("MoveBead05"))
                    {
                        ac_beads.SetBool("MoveBead05", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    if (ac_beads.GetBool("MoveBead06"))
                    {
                        ac_beads.SetBool("MoveBead06", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    if (ac_beads.GetBool("MoveBead07"))
                    {
                        ac_beads.SetBool("MoveBead07", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    if (!ac_beads.GetBool("MoveBead10"))
                    {
                        ac_beads.SetBool("MoveBead10", true);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    CanBead05Move = false;
                    CanBead06Move = false;
                    CanBead07Move = false;
                    CanBead09Move = false;
                    CanBead10Move = false;
                    ac_beads.SetBool("MoveBead09", true);
                    AudioManager.PlaySFX(greenTrack, null, this.transform);
                    StartCoroutine(WaitForBead05());
                    StartCoroutine(WaitForBead06());
                    StartCoroutine(WaitForBead07());
                    StartCoroutine(WaitForBead09());
                    StartCoroutine(WaitForBead10());
                } else if (ac_beads.GetBool("MoveBead09") && CanBead09Move)
                {
                    //End chain
                    if (ac_beads.GetBool("MoveBead08"))
                    {
                        ac_beads.SetBool("MoveBead08", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    // Bead 09 back also pulls 08 back, and only 08 and 09 are locked.
                    CanBead09Move = false;
                    CanBead08Move = false;
                    ac_beads.SetBool("MoveBead09", false);
                    AudioManager.PlaySFX(greenTrack, null, this.transform);
                    StartCoroutine(WaitForBead09());
                    StartCoroutine(WaitForBead08());
                }
            }
            if (hit.collider.name == "S_Bead_10")
            {
                Interact();
                // Bead 10 forward pulls 05, 06 and 07 back without changing 08 or 09, and locks
                // only the beads it may change plus itself.
                if (!ac_beads.GetBool("MoveBead10") && CanBead10Move)
                {
                    //Start chain
                    if (ac_beads.GetBool("MoveBead05"))
                    {
                        ac_beads.SetBool("MoveBead05", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    if (ac_beads.GetBool("MoveBead06"))
                    {
                        ac_beads.SetBool("MoveBead06", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    if (ac_beads.GetBool("MoveBead07"))
                    {
                        ac_beads.SetBool("MoveBead07", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    CanBead05Move = false;
                    CanBead06Move = false;
                    CanBead07Move = false;
                    CanBead10Move = false;
                    ac_beads.SetBool("MoveBead10", true);
                    AudioManager.PlaySFX(greenTrack, null, this.transform);
                    StartCoroutine(WaitForBead05());
                    StartCoroutine(WaitForBead06());
                    StartCoroutine(WaitForBead07());
                    StartCoroutine(WaitForBead10());
                } else if (ac_beads.GetBool("MoveBead10") && CanBead10Move)
                {
                    //End chain
                    if (ac_beads.GetBool("MoveBead08"))
                    {
                        ac_beads.SetBool("MoveBead08", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    if (ac_beads.GetBool("MoveBead09"))
                    {
                        ac_beads.SetBool("MoveBead09", false);
                        AudioManager.PlaySFX(greenTrack, null, this.transform);
                    }
                    // Bead 10 back also pulls 08 and 09 back and locks 08 to 10, leaving 05 to 07
                    // clickable.
                    CanBead08Move = false;
                    CanBead09Move = false;
                    CanBead10Move = false;
                    ac_beads.SetBool("MoveBead10", false);
                    AudioManager.PlaySFX(greenTrack, null, this.transform);
                    StartCoroutine(WaitForBead08());
                    StartCoroutine(WaitForBead09());
                    StartCoroutine(WaitForBead10());
                }
            }
        }
    }
    /// <summary>
    /// Unlocks bead 01 after four seconds of scaled game time. Started routines are never stopped,
    /// so when a bead is locked again while an earlier wait for it is still pending, the earlier
    /// one frees it first: click 05 at 0 s and 06 at 1 s, and 05 unlocks at 4 s, not 5 s.
    /// </summary>
    IEnumerator WaitForBead01()
    {
        yield return new WaitForSeconds(4f);
        CanBead01Move = true;
    }
    /// <summary>
    /// Same four-second wait as bead 01; each of these routines sets only its own bead's flag, so
    /// they can overlap freely.
    /// </summary>
    IEnumerator WaitForBead02()
    {
        yield return new WaitForSeconds(4f);
        CanBead02Move = true;
    }
    IEnumerator WaitForBead03()
    {
        yield return new WaitForSeconds(4f);
        CanBead03Move = true;
    }
    IEnumerator WaitForBead04()
    {
        yield return new WaitForSeconds(4f);
        CanBead04Move = true;
    }
    /// <summary>
    /// Green-track counterpart of the blue waits, with the same four-second delay and the same
    /// early-unlock behaviour when waits overlap.
    /// </summary>
    IEnumerator WaitForBead05()
    {
        yield return new WaitForSeconds(4f);
        CanBead05Move = true;
    }
    IEnumerator WaitForBead06()
    {
        yield return new WaitForSeconds(4f);
        CanBead06Move = true;
    }
    IEnumerator WaitForBead07()
    {
        yield return new WaitForSeconds(4f);
        CanBead07Move = true;
    }
    IEnumerator WaitForBead08()
    {
        yield return new WaitForSeconds(4f);
        CanBead08Move = true;
    }
    IEnumerator WaitForBead09()
    {
        yield return new WaitForSeconds(4f);
        CanBead09Move = true;
    }
    IEnumerator WaitForBead10()
    {
        yield return new WaitForSeconds(4f);
        CanBead10Move = true;
    }
}
