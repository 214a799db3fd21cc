/*
 * Singleton that owns pausing and menu setup. Awake fills the shared resolution cache once, and
 * Start calls SetSavedValues on one screen of each MenuScreen type among its children. Update
 * toggles pause on the Pause action. PauseGame drives timeScale, the pause menu object, the cursor
 * and the pause events, and won't unpause while the control remap screen is open.
 * AddLocalizationTerms registers the visible texts of all child buttons, sliders, toggles and
 * action mappers in the UI table.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using FMODUnity;
using I2.Loc;

public class MenuManager : Singleton<MenuManager>, ILocalizationTermFinder
{
    public bool CanPause;

    #region Menu Events

    public delegate void MenuEventDelegate();
    public event MenuEventDelegate Event_OnPause;
    public event MenuEventDelegate Event_OnUnpause;

    #endregion

    public bool GameIsPaused { get; private set; }

    public bool MenuOpen { get; private set; }

    void Awake()
    {
        // When InstanceAlreadyExists reports another instance, all setup here is skipped.
        if (InstanceAlreadyExists(true))
        {
            return;
        }

        CanPause = true;

        //Prepare Resolution Cache
        GraphicsScreen graphicsScreen = GetComponentInChildren<GraphicsScreen>(true);
        // The cache is static, so only the first manager to get here fills it.
        if (GraphicsScreen.cachedResolutions == null)
        {
            graphicsScreen.UpdateCachedResolution();
        }
    }

    public void AddLocalizationTerms()
    {
        // Inactive children are included, so terms from hidden screens are registered too. Each
        // text serves as both the term key and its default value.
        MenuButton[] buttons = GetComponentsInChildren<MenuButton>(true);
        MenuSlider[] sliders = GetComponentsInChildren<MenuSlider>(true);
        MenuToggle[] toggles = GetComponentsInChildren<MenuToggle>(true);
        InputActionMapper[] actionMappers = GetComponentsInChildren<InputActionMapper>(true);
                        
        const string localizationTableName = "UI";

        for (int i = 0; i < buttons.Length; i++)
        {
            if(buttons[i].ignoreLocalization)
            {
                continue;
            }

            DorvodorLocalization.AddLocalizationTerm(buttons[i].ButtonText.text, localizationTableName, buttons[i].ButtonText.text);
        }

        for(int i = 0; i < sliders.Length; i++)
        {
            if (sliders[i].ignoreLocalization)
            {
                continue;
            }

            DorvodorLocalization.AddLocalizationTerm(sliders[i].SliderLabelText.text, localizationTableName, sliders[i].SliderLabelText.text);
        }

        for (int i = 0; i < toggles.Length; i++)
        {
            if (toggles[i].ignoreLocalization)
            {
                continue;
            }

            DorvodorLocalization.AddLocalizationTerm(toggles[i].LabelText.text, localizationTableName, toggles[i].LabelText.text);
            
            // Value names are registered only for toggles already initialized by InitalizeToggle;
            // before that, valueNames is null.
            if(toggles[i].valueNames != null)
            {
                for (int x = 0; x < toggles[i].valueNames.Length; x++)
                {
                    DorvodorLocalization.AddLocalizationTerm(toggles[i].valueNames[x], localizationTableName, toggles[i].valueNames[x]);
                }
            }
        }

        for (int i = 0; i < actionMappers.Length; i++)
        {
            if(actionMappers[i].ignoreLocalization)
            {
                continue;
            }

            DorvodorLocalization.AddLocalizationTerm(actionMappers[i].ActionLabel.text, localizationTableName, actionMappers[i].ActionLabel.text);

            // Labels left null on an action mapper are skipped.
            if(actionMappers[i].PositiveAxisLabel != null)
            {
                DorvodorLocalization.AddLocalizationTerm(actionMappers[i].PositiveAxisLabel.text, localizationTableName, actionMappers[i].PositiveAxisLabel.text);
            }

            if(actionMappers[i].NegativeAxisLabel != null)
            {
                DorvodorLocalization.AddLocalizationTerm(actionMappers[i].NegativeAxisLabel.text, localizationTableName, actionMappers[i].NegativeAxisLabel.text);
            }
        }        
    }

    private void Start()
    {
        //Set the values of the menus to their saved values

        MenuScreen[] menuScreens = GetComponentsInChildren<MenuScreen>(true);
        // Only the first screen of each type is kept, so a type that appears more than once loads
        // its saved values just once. Example: two InputScreens and one GraphicsScreen give two
        // SetSavedValues calls.
        List<MenuScreen> processedScreens = new List<MenuScreen>();

        for (int i = 0; i < menuScreens.Length; i++)
        {
            bool processed = false;

            for (int j = 0; j < processedScreens.Count; j++)
            {
                if(processedScreens[j].GetType() == menuScreens[i].GetType())
                {
                    processed = true;
                    break;
                }
            }


            if (!processed)
            {
                processedScreens.Add(menuScreens[i]);
            }
        }

        for (int i = 0; i < processedScreens.Count; i++)
        {
            processedScreens[i].SetSavedValues();
        }
    }

    // Update is called once per frame
    public void Update()
    {
        // The Pause action toggles pausing. CanPause turns the toggle off without closing a
        // pause that is already open.
        if(Singleton<PlayerInputController>.Instance.RewiredPlayer.GetButtonDown(RewiredConsts.Action.Pause) && CanPause)
        {
            PauseGame(!GameIsPaused);
        }
    }

    /// <summary>
    /// Pausing sets timeScale to 0, shows the pause menu and raises Event_OnPause. Unpausing sets
    /// timeScale to 1, hides the pause menu and raises Event_OnUnpause. Both paths set the normal
    /// cursor.
    /// </summary>
    public void PauseGame(bool value)
    {
        if(value)
        {
            Time.timeScale = 0;
            MenuSingleton<PauseMenu>.Instance.gameObject.SetActive(true);

            GameIsPaused = true;

            Singleton<CursorManager>.Instance.SetNormalCursor();

            if(Event_OnPause != null)
            {
                Event_OnPause();
            }
        }else
        {
            // While the remap screen is open, the whole unpause is ignored: GameIsPaused stays
            // true and no event fires.
            if(ControlRemapScreen.ControlRemapIsOpen)
            {
                return;
            }

            Time.timeScale = 1;
            MenuSingleton<PauseMenu>.Instance.gameObject.SetActive(false);

            GameIsPaused = false;

            Singleton<CursorManager>.Instance.SetNormalCursor();

            if(Event_OnUnpause != null)
            {
                Event_OnUnpause();
            }
        }
    }

    /// <summary>
    /// Invoked by name from Overflow once the overflow has ended: rolls the credits, then loops back
    /// to the title, as the library's other endings do.
    /// </summary>
    public void StartEnding()
    {
        StartCoroutine(EndingRoutine());
    }

    /// <summary>
    /// Yields on whatever StartCredits returns, then calls Loop.
    /// </summary>
    System.Collections.IEnumerator EndingRoutine()
    {
        MenuSingleton<CreditsMenu>.Instance.gameObject.SetActive(true);
        yield return MenuSingleton<CreditsMenu>.Instance.StartCredits();
        Singleton<GameManager>.Instance.Loop();
    }
}
