/*
 * Swings a hanging piece of meat forever by driving two blend shapes on its SkinnedMeshRenderer in
 * turn: shape 0 rises to 100, pauses and falls to 0, and then shape 1 does the same. One shared
 * percentage goes up or down by frame time times SwingSpeed and is clamped to the range 0 to 1, so
 * each rise or fall takes about 1 / SwingSpeed seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class SwingingMeat : MonoBehaviour
    {
        public float SwingSpeed = 1.0f;
        public float SwingPause = 1.0f;

        SkinnedMeshRenderer meshRenderer;
        // Use this for initialization
        void Start()
        {
            meshRenderer = GetComponent<SkinnedMeshRenderer>();
            StartCoroutine(SwingRoutine());
        }

        IEnumerator SwingRoutine()
        {
            float percentage = 0.0f;

            while (true)
            {
                // The loops end on exact equality. Clamping percentage to 1 or 0 makes the weight
                // land on exactly 100 or 0. Example: SwingSpeed 1 at 60 fps takes about 60 frames
                // per rise.
                while (meshRenderer.GetBlendShapeWeight(0) != 100.0f)
                {
                    yield return null;

                    percentage += Time.deltaTime * SwingSpeed;

                    if (percentage > 1.0f)
                    {
                        percentage = 1.0f;
                    }

                    meshRenderer.SetBlendShapeWeight(0, percentage * 100.0f);
                }

                yield return new WaitForSeconds(SwingPause);

                while (meshRenderer.GetBlendShapeWeight(0) != 0.0f)
                {
                    yield return null;

                    percentage -= Time.deltaTime * SwingSpeed;

                    if (percentage < 0.0f)
                    {
                        percentage = 0.0f;
                    }

                    meshRenderer.SetBlendShapeWeight(0, percentage * 100.0f);
                }

                // percentage is back at 0 after shape 0 falls, so shape 1 starts rising from 0.
                while (meshRenderer.GetBlendShapeWeight(1) != 100.0f)
                {
                    yield return null;

                    percentage += Time.deltaTime * SwingSpeed;

                    if (percentage > 1.0f)
                    {
                        percentage = 1.0f;
                    }

                    meshRenderer.SetBlendShapeWeight(1, percentage * 100.0f);
                }

                yield return new WaitForSeconds(SwingPause);

                while (meshRenderer.GetBlendShapeWeight(1) != 0.0f)
                {
                    yield return null;

                    percentage -= Time.deltaTime * SwingSpeed;

                    if (percentage < 0.0f)
                    {
                        percentage = 0.0f;
                    }

                    meshRenderer.SetBlendShapeWeight(1, percentage * 100.0f);
                }
            }
        }
    }
}
