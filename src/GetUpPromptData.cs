/*
 * An empty asset whose identity alone keys the get-up prompts.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GetUpPromptData", menuName = "Dorvodor/GetUpPromptData", order = 200)]
public class GetUpPromptData : ScriptableObject {
}
