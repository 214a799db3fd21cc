/*
 * Lets the player bait the trap with the cheese, then springs it once the player stops looking.
 * The clickable is enabled only while the cheese is held. Clicking seats the cheese at
 * CheesePosition and starts a wait until no renderer of the trap is visible. Then the rat's death
 * is saved, the spring sound plays, the mesh changes to the triggered one, the rat appears and the
 * cheese is hidden.
 */
using UnityEngine;
using FMODUnity;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class Mousetrap : MonoBehaviour
    {
        public MeshFilter MousetrapMeshFilter;
        public Mesh TriggeredMousetrapMesh;
        public ClickableObject MousetrapClickable;
        public HoldableObject Rat, Cheese;
        public Transform CheesePosition;
        public EventReference TrapSetFmodEvent, TrapSpringFmodEvent;

        private void Start()
        {
            Singleton<PlayerInputController>.Instance.OnHeldItemChanged += Event_OnHeldItemChanged;
            MousetrapClickable.OnClickUpEvent += Event_ClickedMousetrap;
            // Starts unclickable; only holding the cheese turns it on.
            MousetrapClickable.SetClickable(false, false);
        }

        private void Event_OnHeldItemChanged(HoldableObject heldObj)
        {
            // Checked on every held-item change, so holding nothing or any other item turns the
            // trap off again.
            MousetrapClickable.SetClickable(heldObj == Cheese, false);
        }

        private void Event_ClickedMousetrap(GameObject clickedObj)
        {
            // The cheese is dropped first so it can be reparented to CheesePosition and zeroed
            // there.
            Singleton<PlayerInputController>.Instance.DropHeldObject(false, true);
            Cheese.transform.parent = CheesePosition;
            Cheese.transform.localPosition = Vector3.zero;
            Cheese.transform.localRotation = Quaternion.identity;
            AudioManager.PlaySFX(TrapSetFmodEvent, null, transform);
            StartCoroutine(WaitForPlayerToTurnAroundRoutine());
        }

        private System.Collections.IEnumerator WaitForPlayerToTurnAroundRoutine()
        {
            bool wait = true;
            // Collects the active MeshRenderers on this object and its children once, when the
            // wait begins.
            MeshRenderer[] mouseTrapMeshRenderers = GetComponentsInChildren<MeshRenderer>();
            while(wait)
            {
                // Yielding first guarantees at least one frame passes before visibility is
                // checked.
                yield return null;
                wait = false;
                // A single visible renderer keeps the wait going; isVisible counts any camera,
                // including the editor's scene view.
                foreach(var meshRenderer in mouseTrapMeshRenderers)
                {
                    if(meshRenderer.isVisible)
                    {
                        wait = true;
                    }
                }
            }
            Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.RatIsDead, true);
            Singleton<SaveManager>.Instance.Save(true);
            AudioManager.PlaySFX(TrapSpringFmodEvent, null, transform);
            MousetrapMeshFilter.sharedMesh = TriggeredMousetrapMesh;
            Rat.gameObject.SetActive(true);
            Cheese.gameObject.SetActive(false);
        }
    }
}
