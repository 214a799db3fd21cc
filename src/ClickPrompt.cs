/*
 * Adds the prefab that ClickInput spawns for this prompt.
 */
using UnityEngine;

[System.Serializable]
public class ClickPrompt : InputPrompt
{
    public GameObject ClickPromptPrefab;
}
