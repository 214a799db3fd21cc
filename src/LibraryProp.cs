/*
 * Reports an interaction with this prop's id to the save data. An editor menu action logs the id
 * of each LibraryProp found in the scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class LibraryProp : MonoBehaviour
{
	public string propId;

	public void Interact()
	{
		Singleton<SaveManager>.Instance.Data.InteractWithProp(propId);
	}

	[ContextMenu("Fetch Ids")]
	public void FetchIds()
	{
		List<LibraryProp> props = new List<LibraryProp>(Object.FindObjectsOfType<LibraryProp>());
		for (int i = 0; i < props.Count; i++)
		{
			Debug.Log(props[i].propId, props[i]);
		}
	}
}
