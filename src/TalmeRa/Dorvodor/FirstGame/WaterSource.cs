/*
 * Spawns a water drop at this object's position once every WaterDropTime whole seconds. It reuses
 * pooled drops parented under it and instantiates a new one only when none is free.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class WaterSource : MonoBehaviour
    {
        public int WaterDropTime = 2;
        public GameObject WaterDropObject;

        private List<WaterDrop> waterDropPool = new List<WaterDrop>();

        private bool spawnedDrop = false;

        private void Update()
        {
            // spawnedDrop latches so that only the first frame of a matching second spawns. For
            // example, with WaterDropTime 2, seconds 0, 2 and 4 each spawn once, and the latch
            // clears during seconds 1, 3 and 5.
            if (Mathf.Floor(Time.time) % WaterDropTime == 0 && !spawnedDrop)
            {
                UnpoolWaterDrop().gameObject.transform.position = transform.position;

                spawnedDrop = true;
            }
            else if (Mathf.Floor(Time.time) % WaterDropTime != 0)
            {
                spawnedDrop = false;
            }
        }

        private WaterDrop UnpoolWaterDrop()
        {
            for (int i = 0; i < waterDropPool.Count; i++)
            {
                if (waterDropPool[i].IsPooled)
                {
                    waterDropPool[i].Unpool();
                    return waterDropPool[i];
                }
            }

            WaterDrop newDrop = Instantiate(WaterDropObject, transform).GetComponent<WaterDrop>();
            waterDropPool.Add(newDrop);
            newDrop.Unpool();
            return newDrop;
        }
    }
}
