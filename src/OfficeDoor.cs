/*
 * Swaps in the broken door when the save says the door was opened. SetupCutscene shows Joanne,
 * waits until the player comes within cutsceneRadius of the door, plays the cutscene, then shows
 * the idle Joanne and hides the toy bin.
 */
using System.Collections;
using UnityEngine;

public class OfficeDoor : MonoBehaviour
{
	public GameObject door;

	public GameObject brokenDoor;

	public float cutsceneRadius = 5f;

	public CutsceneData cutsceneData;

	public GameObject joanne;

	public GameObject idleJoanne;

	public GameObject toyBin;

	public void Setup()
	{
		if (Singleton<SaveManager>.Instance.Data.GetBool(TalmeRa.Dorvodor.SecondGame.SaveVariables.DoorOpened))
		{
			door.gameObject.SetActive(false);
			brokenDoor.gameObject.SetActive(true);
		}
	}

	public void SetupCutscene()
	{
		joanne.SetActive(true);
		StartCoroutine(WaitForPlayerAndPlayCutscene());
	}

	private IEnumerator WaitForPlayerAndPlayCutscene()
	{
		// The distance is checked once per frame; with the default radius of 5, the loop ends once
		// the player is 5 units or closer.
		while (Vector3.Distance(door.transform.position, Singleton<PlayerInputController>.Instance.transform.position) > cutsceneRadius)
		{
			yield return null;
		}
		yield return Singleton<CutsceneManager>.Instance.PlayAnimatedCutscene(cutsceneData);
		idleJoanne.SetActive(true);
		toyBin.SetActive(false);
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireSphere(door.transform.position, cutsceneRadius);
	}
}
