/*
 * Turns a splash into a pooled effect. When taken from the pool it plays its sound and every child
 * particle system. It then checks once per frame until all of them have stopped, and returns
 * itself to the pool. Pooling it early stops that wait.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class WaterSplash : PoolableObject
    {
        public EventReference WaterSplashFmodEvent;

        private ParticleSystem[] particles;

        private Coroutine waitForParticleEndCoroutine;

        private void Awake()
        {
            particles = GetComponentsInChildren<ParticleSystem>();
        }

        public override void Unpool()
        {
            base.Unpool();

            AudioManager.PlaySFX(WaterSplashFmodEvent, null, null);

            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Play();
            }

            waitForParticleEndCoroutine = StartCoroutine(ParticleEndRoutine());
        }

        public override void Pool()
        {
            // The running wait is stopped so that an early Pool call is not followed by another
            // Pool when the routine ends.
            StopCoroutine(waitForParticleEndCoroutine);
            waitForParticleEndCoroutine = null;
            base.Pool();
        }

        IEnumerator ParticleEndRoutine()
        {
            bool waitingForParticleToEnd = true;

            while (waitingForParticleToEnd)
            {
                yield return new WaitForEndOfFrame();
                
                // The count starts at the total and drops for each stopped system. For example,
                // three systems with two stopped leave 1 and the wait continues; only 0 ends the
                // loop.
                int numOfEndedParticles = particles.Length;
                for (int i = 0; i < particles.Length; i++)
                {
                    if (!particles[i].isPlaying)
                    {
                        numOfEndedParticles--;
                    }
                }

                if (numOfEndedParticles == 0)
                {
                    waitingForParticleToEnd = false;
                }
            }

            Pool();
        }
    }
}
