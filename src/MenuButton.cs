/*
 * A menu button whose inspector text is a UI-table key. Awake stores the key, the text is
 * translated on every enable or language change, and SetText swaps in a new key.
 */
using TMPro;
using UnityEngine;

public class MenuButton : MenuInteractable
{
    public TextMeshProUGUI ButtonText;
    private string buttonKey;

    public bool ignoreLocalization;

    private void Awake()
    {
        // Set only when empty, so a key already given by SetText is not overwritten.
        if(string.IsNullOrEmpty(buttonKey))
        {
            buttonKey = ButtonText.text;
        }
    }

    private void OnEnable()
    {
        UpdateText();
    }

    public override void UpdateText()
    {
        // Skips translation when the localization singleton is not available yet.
        if(ScriptableObjectSingleton<DorvodorLocalization>.Instance == null)
        {
            return;
        }

        ButtonText.text = ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation("UI", buttonKey, true);
    }

    public void SetText(string text)
    {
        ButtonText.text = text;
        buttonKey = text;

        UpdateText();
    }
}
