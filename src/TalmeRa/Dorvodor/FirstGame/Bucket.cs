/*
 * A holdable bucket that fills when a WaterDrop enters its trigger, growing a blend shape over
 * BucketFillTime. It listens for held-item changes from the player. When the hand becomes empty
 * while the bucket is full, the bucket empties and shows a pooled splash at WaterEffectPos. If the
 * bucket was not the item just held, a fish animation also plays and may grant an achievement. The
 * fill and fish coroutine handles are kept so that neither routine is started twice at once.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class Bucket : HoldableObject
    {
        /// <summary>
        /// Becomes true as soon as filling starts, not when the fill animation ends.
        /// </summary>
        public bool BucketFull { get; private set; }
        /// <summary>
        /// Skips the spill on a single release. The else branch in Event_HeldItemChanged clears it
        /// the next time the hand becomes empty.
        /// </summary>
        public bool NoSplash;
        public SkinnedMeshRenderer BucketSkinnedMesh;
        public float BucketFillTime;
        public EventReference HitBucketFullFmodEvent;
        public EventReference HitBucketEmptyFmodEvent;
        public Transform WaterEffectPos;
        public GameObject WaterSplash;
        WaterSplash activeSplash;
        Coroutine bucketFillRoutine;
        public GameObject Fish;
        public AnimationClip FishSplash;
        public SkinnedMeshRenderer bucketMeshRenderer;
        List<WaterSplash> waterSplashPool = new List<WaterSplash>();
        /// <summary>
        /// Records whether this bucket was the held item before the hand became empty, which
        /// separates putting the bucket down from releasing something else.
        /// </summary>
        bool heldBucket;
        Coroutine fishCoroutine;

        void Start()
        {
            PlayerInputController.Instance.OnHeldItemChanged += Event_HeldItemChanged;
        }

        public void OnTriggerEnter(Collider other)
        {
            if (other.GetComponent<WaterDrop>() != null)
            {
                // A full bucket, or one still filling, only plays the full-hit sound. Further
                // drops never restart the fill.
                if (BucketFull)
                {
                    AudioManager.PlaySFX(HitBucketFullFmodEvent, null, transform);
                    return;
                }

                if (bucketFillRoutine != null) StopCoroutine(bucketFillRoutine);
                bucketFillRoutine = StartCoroutine(FillBucketRoutine());
                AudioManager.PlaySFX(HitBucketEmptyFmodEvent, null, transform);
            }
        }

        void Event_HeldItemChanged(HoldableObject heldObj)
        {
            if (heldObj == this)
            {
                heldBucket = true;
                // Picking the bucket up returns any splash from an earlier spill to the pool.
                if (activeSplash != null && activeSplash.gameObject.activeInHierarchy) activeSplash.Pool();
                if (BucketFull)
                {
                    if (bucketFillRoutine != null) StopCoroutine(bucketFillRoutine);
                    // A bucket picked up while it is still filling stops the animation and snaps
                    // straight to full.
                    BucketSkinnedMesh.SetBlendShapeWeight(0, 100f);
                }
            }
            // This branch runs on any change to an empty hand, whichever item was released.
            if (heldObj == null)
            {
                if (BucketFull && !NoSplash)
                {
                    //PLAY SPLASH EFFECT WITH DRIPS FALLING OUT OF THE BUCKET OUT ONTO THE FLOOR BELOW
                    BucketFull = false;
                    if (bucketFillRoutine != null) StopCoroutine(bucketFillRoutine);
                    BucketSkinnedMesh.SetBlendShapeWeight(0, 0f);

                    activeSplash = UnpoolWaterSplash();
                    activeSplash.gameObject.layer = LayerMask.NameToLayer("HeldObject");
                    // The splash prefab must have at least one child, because the layer is also
                    // set on its first child.
                    activeSplash.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("HeldObject");
                    activeSplash.transform.position = WaterEffectPos.position;

                    if (!heldBucket)
                    {
                        // The fish plays only when the hand empties while some other item, not
                        // this bucket, was held. The null check on fishCoroutine keeps two runs
                        // from overlapping.
                        if (fishCoroutine == null) fishCoroutine = StartCoroutine(FishRoutine());
                    }
                }
                else
                {
                    NoSplash = false;
                }

                heldBucket = false;
            }
        }

        IEnumerator FishRoutine()
        {
            Fish.SetActive(true);
            Singleton<AnimationManager>.Instance.PlayAnimation(FishSplash, null);

            if (DorvodorSteamworks.Instance != null)
            {
                // The achievement is given only if the bucket renderer is visible to a camera at
                // that moment.
                if(bucketMeshRenderer.isVisible)
                {
                    Debug.Log("awarding fishcivement");
                    DorvodorSteamworks.Instance.UnlockAchievement("FISH_ACHIEVEMENT_1_18");
                }
            }

            yield return new WaitForSeconds(FishSplash.length);

            Fish.SetActive(false);

            fishCoroutine = null;
        }

        IEnumerator FillBucketRoutine()
        {
            BucketFull = true;
            float percentage = 0f;
            // The fill percentage rises by deltaTime divided by BucketFillTime each frame. With
            // BucketFillTime set to 2 at 60 fps, it rises about 0.0083 per frame and reaches full
            // after about 120 frames. Lerp clamps, so the weight stays at or below 100.
            while (percentage < 1f)
            {
                yield return null;
                percentage += Time.deltaTime / BucketFillTime;
                BucketSkinnedMesh.SetBlendShapeWeight(0, Mathf.Lerp(0f, 100f, percentage));
            }

            bucketFillRoutine = null;
        }

        /// <summary>
        /// Returns the first splash marked IsPooled. If none is free, it instantiates one under the
        /// bucket and adds it to the pool, so the pool grows only when every splash is in use.
        /// </summary>
        WaterSplash UnpoolWaterSplash()
        {
            for (int i = 0; i < waterSplashPool.Count; i++)
            {
                if (waterSplashPool[i].IsPooled)
                {
                    waterSplashPool[i].Unpool();
                    return waterSplashPool[i];
                }
            }
            Debug.Log("No pooled water drop objects avayable, creating a new one to use...");
            WaterSplash newSplash = Instantiate(WaterSplash, transform).GetComponent<WaterSplash>();
            waterSplashPool.Add(newSplash);
            newSplash.Unpool();
            return newSplash;
        }
    }
}
