/*
 * Keeps a static flag that tells whether the control remap screen is open, and writes Rewired's
 * remapped input data to its store when the user leaves. When the screen closes, it refreshes the
 * player's look inputs.
 */
using UnityEngine;

public class ControlRemapScreen : MenuScreen
{
    public static bool ControlRemapIsOpen = false;

    private InputActionMapper[] inputActionMappers;

    private bool openedInputMenu = false;

    private void Start()
    {
        inputActionMappers = GetComponentsInChildren<InputActionMapper>();
        ParentMenu.OnMenuClosed += SaveInputs;
    }

    private void OnEnable()
    {
        ControlRemapIsOpen = true;
        openedInputMenu = true;
    }
    private void OnDisable()
    {
        ControlRemapIsOpen = false;
        Singleton<PlayerInputController>.Instance.UpdateLookInputs();
    }

    /// <summary>
    /// Saves at most once per opening, whether the parent menu closing or going back triggers the
    /// call.
    /// </summary>
    private void SaveInputs()
    {
        if (openedInputMenu)
        {
            Rewired.ReInput.userDataStore.Save();
            openedInputMenu = false;
        }
    }

    public void UpdateButtonVisuals()
    {
        foreach (var item in inputActionMappers)
        {
            item.RedrawButtons();
        }
    }

    public override void GoToPreviousScreen()
    {
        SaveInputs();
        base.GoToPreviousScreen();
    }
}
