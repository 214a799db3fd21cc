/*
 * Holds a set of child MenuScreens, shows one at a time and keeps a back stack. Awake caches every
 * child screen and Localize component, including inactive ones. OnEnable raises OnMenuOpened and
 * re-applies all localizers, and OnDisable raises OnMenuClosed. Showing a screen hides the current
 * one and, by default, pushes it so ShowPreviousMenuScreen can return.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class Menu : MonoBehaviour
{
    /// <summary>
    /// Found once in Awake, so screens added later are never matched.
    /// </summary>
    MenuScreen[] menuScreens;

    Stack<MenuScreen> previousMenuScreens = new Stack<MenuScreen>();
    MenuScreen currentMenuScreen;

    Localize[] localizers;

    #region Menu Events

    public delegate void MenuEventHandler();
    public event MenuEventHandler OnMenuOpened;
    public event MenuEventHandler OnMenuClosed;

    public virtual void Awake()
    {
        menuScreens = GetComponentsInChildren<MenuScreen>(true);
        localizers = GetComponentsInChildren<Localize>(true);
    }
    #endregion

    private void OnEnable()
    {
        if (OnMenuOpened != null)
        {
            OnMenuOpened();
        }

        //Refresh localization
        //Fixes an issue where language toggle and shit would have the wrong name on it

        for (int i = 0; i < localizers.Length; i++)
        {
            // Forces every cached Localize component to re-apply its term.
            localizers[i].OnLocalize(true);
        }
    }

    private void OnDisable()
    {
        if(OnMenuClosed != null)
        {
            OnMenuClosed();
        }
    }

    /// <summary>
    /// Going back does not push the current screen, so repeated back steps walk down the stack. An
    /// empty stack only logs an error.
    /// </summary>
    public void ShowPreviousMenuScreen()
    {
        if (previousMenuScreens.TryPop(out MenuScreen screenToShow))
        {
            ShowMenuScreen(screenToShow, false);
        }else
        {
            Debug.LogError("Cannot return to previous menu, previous menu screen is null! If you meant to close the menu have the run HideScreen instead!", gameObject);
        }
    }
    
    /// <summary>
    /// The current screen is hidden and pushed before the target is searched for. If the target is
    /// not among the cached screens, an error is logged and null is returned, with
    /// currentMenuScreen unchanged.
    /// </summary>
    public MenuScreen ShowMenuScreen(MenuScreen screenToShow, bool addToPreviousMenuStack = true)
    {
        if(currentMenuScreen != null)
        {
            currentMenuScreen.HideScreen();
        }

        if(currentMenuScreen != null && addToPreviousMenuStack)
        {
            previousMenuScreens.Push(currentMenuScreen);
        }

        for (int i = 0; i < menuScreens.Length; i++)
        {
            if(menuScreens[i] == screenToShow)
            {
                menuScreens[i].ShowScreen();
                currentMenuScreen = screenToShow;

                return menuScreens[i];
            }
        }

        Debug.LogError("No screen of type '" + screenToShow.GetType() + "' found in menu " + gameObject.name, gameObject);

        return null;
    }

    /// <summary>
    /// Shows the first cached screen of type T and pushes the current one. Example:
    /// InputScreen.RemapButton calls ShowMenuScreen&lt;ControlRemapScreen&gt;().
    /// </summary>
    public T ShowMenuScreen<T>() where T : MenuScreen
    {
        for (int i = 0; i < menuScreens.Length; i++)
        {
            if(menuScreens[i] is T)
            {
                return ShowMenuScreen(menuScreens[i], true) as T;
            }
        }

        Debug.LogError("No screen of type '" + typeof(T) + "' found in menu " + gameObject.name, gameObject);

        return null;
    }
}
