/*
 * Base for one page of a Menu. It finds its parent menu in Awake and shows or hides itself by
 * activating its GameObject. SetSavedValues is an empty hook that MenuManager calls once per
 * screen type.
 */
using UnityEngine;

public class MenuScreen : MonoBehaviour
{
    public Menu ParentMenu     { get; private set; }

    public virtual void Awake()
    {
        // Searches upward from this object, so the screen must sit under a Menu for the back and
        // navigation calls to work.
        ParentMenu = GetComponentInParent<Menu>();
        if (ParentMenu == null)
        {
            Debug.LogError("No parent menu for menu screen " + gameObject, gameObject);
        }
    }

    public virtual void SetSavedValues()
    {

    }

    /// <summary>
    /// Load the previous menu screen.
    /// </summary>
    public virtual void GoToPreviousScreen()
    {
        ParentMenu.ShowPreviousMenuScreen();
    }

    public virtual void HideScreen()
    {
        gameObject.SetActive(false);
    }

    public virtual void ShowScreen()
    {
        gameObject.SetActive(true);
    }
}
