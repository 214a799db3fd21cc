/*
 * Base for menu controls that re-translate their text. It subscribes UpdateText to language
 * changes in Start and unsubscribes on destroy.
 */
using TMPro;
using UnityEngine;

public abstract class MenuInteractable : MonoBehaviour
{
    private void Start()
    {
        ScriptableObjectSingleton<DorvodorLocalization>.Instance.Event_OnLanguageChanged += UpdateText;        
    }

    private void OnDestroy()
    {
        ScriptableObjectSingleton<DorvodorLocalization>.Instance.Event_OnLanguageChanged -= UpdateText;
    }

    public abstract void UpdateText();
}
