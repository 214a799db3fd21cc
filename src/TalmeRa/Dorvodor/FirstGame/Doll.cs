/*
 * Runs the doll puzzle: scissors cut off the doll's head to reveal a battery, and a grown flower
 * placed in its hair can reveal a hidden tape. Start rebuilds this state from the save data.
 * Event_OnHeldItemChanged decides when the doll is clickable, and Event_ClickedOnDoll acts on what
 * is in hand. The hasHead, batsTaken and flowerPutInHair flags link these handlers. The cut runs
 * as an animation that calls AnimEvent_HeadSnipped partway through and ScissorAnimFinished at the
 * end.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class Doll : Resettable
    {
        public ClickableObject DollClickable;
        public MeshFilter DollBodyMeshFilter;

        [Header("Scissors")]
        public GameObject AnimatedScissorObj;
        public AnimationClip ScissorCutClip;
        public Rigidbody DollHeadRigidbody;
        public HoldableObject DollHeadHoldable;
        public HoldableObject Battery;
        public EventReference DecapitationVoiceline;

        [Header("Secret")]
        public Transform SecretTapeTransform;
        public Mesh DollHoldingMesh;
        public Material CorrectFlowerMaterial;
        public EventReference CorrectFlowerVoiceline;
        public EventReference IncorrectFlowerVoiceline;
        public MeshRenderer AddedFlowerMesh;
        public HoldableObject SecretTape;

        private bool hasHead = true;
        private bool batsTaken = false;
        private bool flowerPutInHair = false;

        private void Start()
        {
            // The head starts unclickable and only becomes clickable once it has been snipped,
            // either by the animation event or by the save check below.
            DollHeadHoldable.Clickable.SetClickable(false, true);
            DollClickable.OnClickUpEvent += Event_ClickedOnDoll;
            PlayerInputController.Instance.OnHeldItemChanged += Event_OnHeldItemChanged;

            // A saved headless doll puts the loose head back at its respawn point with physics on
            // and shows the battery for taking.
            if (!SaveManager.Instance.Data.GetBool(SaveVariables.DollHasHead))
            {
                hasHead = false;

                // Make sure the head is clickable on start
                DollHeadHoldable.Clickable.SetClickable(true);
                DollHeadHoldable.TogglePhysics(true, true);
                DollHeadHoldable.transform.position = DollHeadHoldable.respawnPosition.position;
                DollHeadHoldable.transform.rotation = DollHeadHoldable.respawnPosition.rotation;
                Battery.gameObject.SetActive(true);
                DollClickable.SetClickable(true);
            }

            // Once BlabbotTurnedOn is saved, the battery counts as taken even if the head branch
            // above just showed it, so this check must run second.
            if (SaveManager.Instance.Data.GetBool(SaveVariables.BlabbotTurnedOn))
            {
                batsTaken = true;
                Battery.gameObject.SetActive(false);
                DollClickable.SetClickable(false);
            }

            // The whole doll is deactivated when the current puzzle is solved and is one of these
            // two named puzzles.
            if (SaveManager.Instance.Data.CurrentPuzzleSolved)
            {
                if (SaveManager.Instance.Data.CurrentPuzzle == "Episode 2b - Jumbo Coloring Book" || SaveManager.Instance.Data.CurrentPuzzle == "Episode 5 - SeeNSay")
                {
                    gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Order matters: empty hands on a headless doll with the battery still inside enable it,
        /// while any other empty-hands case disables it. Otherwise, a grown flowering plant not yet
        /// placed or scissors enable it, but only while the head is on.
        /// </summary>
        private void Event_OnHeldItemChanged(HoldableObject heldObj)
        {
            // If the player doesn't have head, make it a higher priority on turning clickable
            if (!hasHead && heldObj == null && !batsTaken)
            {
                DollClickable.SetClickable(true);
            }
            else if (heldObj == null)
            {
                DollClickable.SetClickable(false);
            }
            else if (heldObj.GetComponent<PottedPlant>() is PottedPlant plant &&
                      plant != null &&
                      plant.IsGrown &&
                      plant.FlowerMaterial != null &&
                      !flowerPutInHair &&
                      hasHead)
            {
                DollClickable.SetClickable(true);
            }
            else if (heldObj as Scissors != null &&
                      hasHead)
            {
                DollClickable.SetClickable(true);
            }
            else
            {
                DollClickable.SetClickable(false);
            }
        }

        private void Event_ClickedOnDoll(GameObject clickedObj)
        {
            if (PlayerInputController.Instance.HeldObject == null)
            {
                // Empty-handed clicks only do something on a headless doll whose battery is still
                // inside; the battery goes straight into the player's hand.
                if (!hasHead && !batsTaken)
                {
                    DollClickable.SetClickable(false);
                    PlayerInputController.Instance.PutHoldableObjectIntoPlayersHand(Battery);
                    batsTaken = true;
                }
            }
            else
            {
                if (PlayerInputController.Instance.HeldObject.GetComponent<PottedPlant>() is PottedPlant plant && plant != null)
                {
                    // The flag is set and the plant hidden before the material check, so an early
                    // return still leaves the flower counted as placed.
                    flowerPutInHair = true;

                    DollClickable.SetClickable(false);
                    PlayerInputController.Instance.DropHeldObject().gameObject.SetActive(false);
                    AddedFlowerMesh.gameObject.SetActive(true);
                    if (plant.FlowerMaterial == null)
                    {
                        Debug.LogError("Flower Material on plant '" + plant.gameObject.name + "' is null!");
                        return;
                    }
                    AddedFlowerMesh.sharedMaterial = plant.FlowerMaterial;
                    // Show dialogue for correct flower or incorrect flower
                    if (plant.FlowerMaterial == CorrectFlowerMaterial)
                    {
                        AudioManager.PlaySFX(CorrectFlowerVoiceline, null, transform);
                        StartCoroutine(WaitForPlayerToTurnAroundRoutine());
                    }
                    else
                    {
                        AudioManager.PlaySFX(IncorrectFlowerVoiceline, null, transform);
                    }
                }

                if (PlayerInputController.Instance.HeldObject as Scissors != null)
                {
                    hasHead = false;
                    DollClickable.SetClickable(false);
                    // Dropping is blocked and the scissors hidden during the cut, because
                    // ScissorAnimFinished shows HeldObject again and expects it to still be the
                    // scissors.
                    PlayerInputController.Instance.CanDropObjects = false;
                    PlayerInputController.Instance.HeldObject.gameObject.SetActive(false);
                    AnimatedScissorObj.SetActive(true);
                    if (!batsTaken)
                    {
                        Battery.gameObject.SetActive(true);
                    }

                    AnimationManager.Instance.PlayAnimation(ScissorCutClip, ScissorAnimFinished);
                }
            }
        }

        // Event called in the animation
        private void AnimEvent_HeadSnipped()
        {
            AudioManager.PlaySFX(DecapitationVoiceline, null, transform);
             
            // Turning kinematic off lets the head fall under physics. Saving DollHasHead as false
            // lets Start restore the headless state next session.
            DollHeadRigidbody.isKinematic = false;
            DollHeadHoldable.Clickable.SetClickable(true, true);

            SaveManager.Instance.Data.SetVariable(SaveVariables.DollHasHead, false);
            SaveManager.Instance.Save();
        }

        private void ScissorAnimFinished()
        {
            AnimatedScissorObj.SetActive(false);
            PlayerInputController.Instance.HeldObject.gameObject.SetActive(true);
            PlayerInputController.Instance.CanDropObjects = true;
        }

        /// <summary>
        /// The first check happens after a one-frame yield. The loop ends only when none of the
        /// doll's child renderers is visible to any camera, so the mesh swap and the tape's
        /// appearance happen out of the player's sight.
        /// </summary>
        private IEnumerator WaitForPlayerToTurnAroundRoutine()
        {
            bool playerInView = true;
            MeshRenderer[] dollMeshRenderers = GetComponentsInChildren<MeshRenderer>();
            while (playerInView)
            {
                yield return null;

                playerInView = false;
                for (int i = 0; i < dollMeshRenderers.Length; i++)
                {
                    if (dollMeshRenderers[i].isVisible)
                    {
                        // If any visible, player is looking at doll
                        playerInView = true;
                    }
                }
            }

            SaveManager.Instance.Data.SetVariable(SaveVariables.PlantUsed, true);

            DollBodyMeshFilter.sharedMesh = DollHoldingMesh;
            SecretTape.transform.position = SecretTapeTransform.position;
            SecretTape.transform.rotation = SecretTapeTransform.rotation;
            SecretTape.TogglePhysics(false);
        }
    }
}
