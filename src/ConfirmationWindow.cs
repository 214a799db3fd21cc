/*
 * Shows one shared yes/no prompt. OpenConfirmationWindow stores the callbacks and text, then
 * activates the object, and each button handler runs its callback and hides the window again.
 * Awake hides the first instance at startup.
 */
using System;
using TMPro;

public class ConfirmationWindow : Singleton<ConfirmationWindow>
{
    TextMeshProUGUI ConfirmationText;
    Action confirmationAction;
    Action denialAction;

    void Awake()
    {
        if (InstanceAlreadyExists(true))
        {
            return;
        }
        gameObject.SetActive(false);
    }

    public void OpenConfirmationWindow(string displayText, Action confirmAction, Action denyAction = null)
    {
        confirmationAction = confirmAction;
        denialAction = denyAction;
        // The text component is looked up on first use and includes inactive children, because the
        // window starts hidden.
        if (ConfirmationText == null)
        {
            ConfirmationText = GetComponentInChildren<TextMeshProUGUI>(true);
        }
        ConfirmationText.text = displayText;
        gameObject.SetActive(true);
    }

    public void AcceptConfirmationButton()
    {
        confirmationAction();
        gameObject.SetActive(false);
    }

    public void CloseConfirmationWindowButton()
    {
        if (denialAction != null)
        {
            denialAction();
        }
        gameObject.SetActive(false);
    }
}
