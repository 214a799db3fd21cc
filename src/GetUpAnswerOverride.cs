/*
 * Stores an active flag and the last prompt data given to SetPromptData, and has no other logic.
 */
using UnityEngine;

public class GetUpAnswerOverride : MonoBehaviour
{
	public bool active;

	public GetUpPromptData currentPromptData { get; private set; }

	public void SetActive(bool state)
	{
		active = state;
	}

	public void SetPromptData(GetUpPromptData promptData)
	{
		currentPromptData = promptData;
	}
}
