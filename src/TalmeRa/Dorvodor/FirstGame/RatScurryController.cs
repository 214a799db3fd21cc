/*
 * Shows a rat and plays a random scurry clip at random intervals until the save says the rat is
 * dead. Clips are drawn without repeats from a copy of the list, and the copy is refilled once it
 * is empty, so each clip plays once per round. Update stops the loop as soon as the dead flag is
 * set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
	public class RatScurryController : MonoBehaviour
	{
		public Vector2 RatScurryAnimDelayRange;
		public List<AnimationClip> RatScurryClips;
		public GameObject RatObject;

		Coroutine ratScurryCoroutine;

		// Use this for initialization
		void Start()
		{
			RatObject.SetActive(false);

			if (SaveManager.Instance.Data.GetBool(SaveVariables.RatIsDead))
			{
				enabled = false;
				return;
			}

			ratScurryCoroutine = StartCoroutine(RatScurryRoutine());
		}

		private void Update()
		{
			if (ratScurryCoroutine != null && SaveManager.Instance.Data.GetBool(SaveVariables.RatIsDead))
			{
				StopCoroutine(ratScurryCoroutine);
				enabled = false;
			}
		}

		IEnumerator RatScurryRoutine()
		{
			List<AnimationClip> ratClips = new List<AnimationClip>(RatScurryClips);

			while (true)
			{
				yield return new WaitForSeconds(UnityEngine.Random.Range(RatScurryAnimDelayRange.x, RatScurryAnimDelayRange.y));

				AnimationClip clip = ratClips[UnityEngine.Random.Range(0, ratClips.Count)];
				ratClips.Remove(clip);

				RatObject.SetActive(true);

				AnimationManager.Instance.PlayAnimation(clip);

				yield return new WaitForSeconds(clip.length);

				RatObject.SetActive(false);

				if (ratClips.Count == 0)
				{
					ratClips = new List<AnimationClip>(RatScurryClips);
				}
			}
		}
	}
}
