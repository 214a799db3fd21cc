/*
 * Options screen for mouse sensitivity and look inversion, backed by PlayerPrefs. Start loads the
 * saved values into the controls and listens for toggle changes. SetSavedValues pushes the saved
 * values into the cursor and input singletons, and each setter saves a change at once.
 */
using UnityEngine;

public class InputScreen : MenuScreen
{
    public MenuSlider MouseSensitivitySlider;

    public MenuToggle LookInvertToggle;

    // Start is called before the first frame update
    void Start()
    {
        // 0.5 is used when no sensitivity has been saved.
        MouseSensitivitySlider.InitalizeSlider(PlayerPrefs.GetFloat("Mouse Sensitivity", 0.5f));

        int savedLookInvert = PlayerPrefs.GetInt("LookInvert", 0);
        // Only 0 and 1 are meaningful. Values above 1 fall back to 0, while negative values are
        // left for InitalizeToggle, which resets them to 0.
        if (savedLookInvert > 1)
        {
            Debug.LogError("Saved look invert is out of range! Setting to default...");

            savedLookInvert = 0;
        }

        LookInvertToggle.InitalizeToggle(savedLookInvert);

        LookInvertToggle.OnValueChanged += SetLookInvert;
    }

    public override void SetSavedValues()
    {
        base.SetSavedValues();

        Singleton<CursorManager>.Instance.SetCursorSensitivity(PlayerPrefs.GetFloat("Mouse Sensitivity", 0.5f));

        int savedLookInvert = PlayerPrefs.GetInt("LookInvert", 0);
        if (savedLookInvert > 1)
        {
            Debug.LogError("Saved look invert is out of range! Setting to default...");

            savedLookInvert = 0;
        }

        // Any stored value other than 0 counts as inverted, which after the check above means 1 or
        // a negative value.
        bool lookInvert = false;
        if(savedLookInvert != 0)
        {
            lookInvert = true;
        }

        Singleton<PlayerInputController>.Instance.InvertLook = lookInvert;
    }

    public void SetMouseSensitivity()
    {
        // Saved and applied immediately, then flushed to disk with Save.
        PlayerPrefs.SetFloat("Mouse Sensitivity", MouseSensitivitySlider.Slider.value);

        Singleton<CursorManager>.Instance.SetCursorSensitivity(MouseSensitivitySlider.Slider.value);

        PlayerPrefs.Save();
    }

    public void SetLookInvert()
    {
        PlayerPrefs.SetInt("LookInvert", LookInvertToggle.GetValueAsInt());
        Singleton<PlayerInputController>.Instance.InvertLook = LookInvertToggle.GetValueAsBool();

        PlayerPrefs.Save();
    }

    public void RemapButton()
    {
        // Pushes this screen on the parent menu's back stack, so going back from the remap screen
        // returns here.
        ParentMenu.ShowMenuScreen<ControlRemapScreen>();
    }
}
