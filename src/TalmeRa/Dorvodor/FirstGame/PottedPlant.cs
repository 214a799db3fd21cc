/*
 * Plant that grows in steps when water drops enter its trigger, driving an Animator float named
 * "Time" from 0 to 1. On full growth it lets its child pie ingredient be added to a pie. Only one
 * grow routine runs at a time. A normal plant can be watered again when the routine ends. The
 * secret plant records the current puzzle and accepts water again only on a puzzle it has not
 * recorded. Awake can swap the flower material and grow the plant at once, and Start applies the
 * secret plant's saved state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class PottedPlant : MonoBehaviour
    {
        public float PlantGrowTime = 1.0f;
        public bool CanWater = true;
        public int WateringsTillGrown = 1;
        public FMODUnity.EventReference PlantGrowFmodEvent;

        public AnimationClip PlantGrowAnimClip;

        public bool StartGrown = false;
        public bool IsSecretPlant = false;
        public Material FlowerMaterial;

        /// <summary>
        /// Names of the puzzles the secret plant was watered on. EnableSecretFlowerWatering checks
        /// this list before it turns watering back on.
        /// </summary>
        List<string> tapesWateredOn = new List<string>();

        private int waterings = 0;
        private Coroutine plantGrowCoroutine = null;
        private PieIngredient ingredient;
        private Animator plantAnimator;
        
        public bool IsGrown
        {
            get; private set;
        }

        private void Awake()
        {
            plantAnimator = GetComponentInChildren<Animator>();
            ingredient = GetComponentInChildren<PieIngredient>();

            if (FlowerMaterial != null)
            {
                SkinnedMeshRenderer[] renderers = GetComponentsInChildren<SkinnedMeshRenderer>();

                for (int i = 0; i < renderers.Length; i++)
                {
                    // Only renderers whose shared material is named M_Flower are swapped, and the
                    // swap is made on each renderer's shared material.
                    if (renderers[i].sharedMaterial.name == "M_Flower")
                    {
                        renderers[i].sharedMaterial = FlowerMaterial;
                    }
                }
            }

            if (StartGrown)
            {
                GrowInstantly();
            }
        }
        private void Start()
        {
            if (IsSecretPlant)
            {
                if (waterings >= WateringsTillGrown)
                {
                    GrowInstantly();
                }

                // Sets the animation to 1 when the plant is grown, and otherwise to the fraction
                // of waterings done; for example, 1 of 3 gives about 0.33.
                plantAnimator.SetFloat("Time", IsGrown ? 1 : (float)waterings / WateringsTillGrown);

                // A secret plant whose use is already saved hides itself.
                if (SaveManager.Instance.Data.GetBool(SaveVariables.PlantUsed))
                {
                    gameObject.SetActive(false);
                }
            }
        }

        public void OnTriggerEnter(Collider other)
        {
            // One drop at a time. CanWater stays false until the grow routine ends, and for the
            // secret plant until a drop arrives on a puzzle it was not yet watered on.
            if (IsSecretPlant) EnableSecretFlowerWatering();
            if (!CanWater || IsGrown)
                return;
            
            if (other.GetComponent<WaterDrop>() != null && plantGrowCoroutine == null)
            {
                CanWater = false;
                plantGrowCoroutine = StartCoroutine(PlantGrowRoutine());
            }
        }

        public void EnableSecretFlowerWatering()
        {
            if (!tapesWateredOn.Contains(SaveManager.Instance.Data.CurrentPuzzle))
            {
                CanWater = true;
            }
        }

        /// <summary>
        /// Counts the watering, and when the count reaches WateringsTillGrown, marks the plant
        /// grown before the animation runs. The Animator float then eases from its current value to
        /// waterings / WateringsTillGrown over PlantGrowTime seconds. With 3 waterings needed, the
        /// second one moves it from about 0.33 to about 0.67.
        /// </summary>
        private IEnumerator PlantGrowRoutine()
        {
            waterings++;
            if (IsSecretPlant)
            {
                tapesWateredOn.Add(SaveManager.Instance.Data.CurrentPuzzle);
                SaveManager.Instance.Save(true);
            }

            if (waterings == WateringsTillGrown)
            {
                IsGrown = true;
                PlantGrown();
            }

            AudioManager.PlaySFX(PlantGrowFmodEvent, null, transform);

            float percentage = 0.0f;
            float startAnimTime = plantAnimator.GetFloat("Time");

            while (percentage < 1.0f)
            {
                yield return null;
                percentage += Time.deltaTime / PlantGrowTime;

                // percentage can pass 1 on the last frame, but Mathf.Lerp clamps it, so the value
                // stops at the target.
                float value = Mathf.Lerp(startAnimTime, (float)waterings / WateringsTillGrown, percentage);

                plantAnimator.SetFloat("Time", value);
            }

            if (!IsSecretPlant)
            {
                CanWater = true;
            }

            plantGrowCoroutine = null;
        }

        public void PlantGrown()
        {
            if (ingredient != null)
                ingredient.CanAddToPie = true;
        }

        /// <summary>
        /// Used for plants that start grown and for the secret plant on Start. It turns watering
        /// off and jumps the animation to its end.
        /// </summary>
        private void GrowInstantly()
        {
            CanWater = false;
            IsGrown = true;

            PlantGrown();

            plantAnimator.SetFloat("Time", 1);
        }
    }
}
