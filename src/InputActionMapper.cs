/*
 * Binds one Rewired action to up to two UI buttons, one per axis half, and lets the player rebind
 * them by listening for keyboard input. Awake resolves the action and keeps the label texts as
 * translation keys, and Start configures the mappers, subscribes to the keyboard mapper's events
 * and draws the buttons. A click records which element map may be replaced, then after a short
 * realtime wait starts the keyboard mapper and turns off the UI map category. On a conflict, the
 * old binding is captured in swapReassignment and swapControllerMap so that OnInputMapped can hand
 * it to the displaced action. OnStopped restores UI input, redraws the buttons and re-enables
 * them.
 */
using Rewired;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InputActionMapper : MenuInteractable
{
    /// <summary>
    /// Resolved once in Awake into the cached action, which SetupRemapButton uses; the listening
    /// context in StartListeningDelayed reads this field directly instead.
    /// </summary>
    [Tooltip("This is the ID under the actions tab on the input manager")]
    public int ActionID = -1;

    /// <summary>
    /// Its text at Awake is kept as the translation key, so the inspector text must be the key;
    /// MenuManager also registers that same text as a UI term.
    /// </summary>
    public TextMeshProUGUI ActionLabel;

    [Tooltip("If the action uses a button instead of an axis just assign the one action to the positive axis")]
    public Button PositiveAxisButton;
    /// <summary>
    /// Either button and either label may be left null; every use checks for null first.
    /// </summary>
    public TextMeshProUGUI PositiveAxisLabel;
    public Button NegativeAxisButton;
    public TextMeshProUGUI NegativeAxisLabel;

    /// <summary>
    /// Translation keys captured from the labels in Awake, before UpdateText replaces the label
    /// texts with translations.
    /// </summary>
    private string actionKey;
    private string positiveAxisKey;
    private string negativeAxisKey;

    /// <summary>
    /// Looked up in the InputMapping table and shown on a button while it is listening.
    /// </summary>
    private string waitingKey = "Listening...";
    public bool ignoreLocalization;

    /// <summary>
    /// Remap sessions are started only on the keyboard mapper, and only its events are subscribed;
    /// OnInputMapped stops both mappers.
    /// </summary>
    private InputMapper inputMapper_keyboard = new InputMapper();
    private InputMapper inputMapper_mouse = new InputMapper();

    private InputAction action;

    /// <summary>
    /// These three are set by OnInputFieldClicked and read by OnInputMapped.
    /// </summary>
    bool remapped; //Is this ActionElementMap being remapped?
    int remapActionElementMapID; //The ID of the ActionElementMap we are remapping
    ControllerMap remapControllerMap; //The ControllerMap the map we are remapping lives in

    /// <summary>
    /// Set by OnConflictFound; OnInputMapped applies the reassignment and then clears
    /// swapControllerMap.
    /// </summary>
    ElementAssignment swapReassignment; //The ElementAssignment we want to reassign to a conflict
    ControllerMap swapControllerMap; //The Controller Map the existing assignment lives in

    /// <summary>
    /// The keys must be read here: Unity calls OnEnable right after Awake, and OnEnable runs
    /// UpdateText, which overwrites the labels with translations and calls RedrawButtons, which
    /// needs action.
    /// </summary>
    private void Awake()
    {
        action = ReInput.mapping.GetAction(ActionID);
        actionKey = ActionLabel.text;

        if (PositiveAxisLabel != null)
        {
            positiveAxisKey = PositiveAxisLabel.text;
        }

        if (NegativeAxisLabel != null)
        {
            negativeAxisKey = NegativeAxisLabel.text;
        }
    }

    private void Start()
    {
        // Relabels the action and redraws the bindings whenever the language changes.
        ScriptableObjectSingleton<DorvodorLocalization>.Instance.Event_OnLanguageChanged += UpdateText;

        // Listening gives up after 5 seconds without input.
        inputMapper_keyboard.options.timeout = 5;
        inputMapper_mouse.options.timeout = 5;

        // Mouse movement on X and Y is ignored, so moving the cursor is never captured as a
        // binding. Buttons cannot be bound to full-axis targets, and a modifier key such as Shift
        // can be bound on its own at once, with no hold time.
        inputMapper_mouse.options.ignoreMouseXAxis = true;
        inputMapper_mouse.options.ignoreMouseYAxis = true;
        inputMapper_keyboard.options.allowButtonsOnFullAxisAssignment = false;
        inputMapper_mouse.options.allowButtonsOnFullAxisAssignment = false;
        inputMapper_keyboard.options.allowKeyboardModifierKeyAsPrimary = true;
        inputMapper_mouse.options.allowKeyboardModifierKeyAsPrimary = true;
        inputMapper_keyboard.options.holdDurationToMapKeyboardModifierKeyAsPrimary = 0;
        inputMapper_mouse.options.holdDurationToMapKeyboardModifierKeyAsPrimary = 0;

        // Only the keyboard mapper reports mapped input, stops and conflicts here.
        inputMapper_keyboard.InputMappedEvent += OnInputMapped;
        inputMapper_keyboard.StoppedEvent += OnStopped;
        inputMapper_keyboard.ConflictFoundEvent += OnConflictFound;

        RedrawButtons();
    }

    /// <summary>
    /// Shows the action's current binding for one axis half on the button and wires the click to
    /// remap it. It searches the keyboard Default/Default map, then the mouse one, and stops at the
    /// first element map where ShowInField(actionRange) is true. Example: with no keyboard match
    /// but a mouse match, the mouse element's name is shown and its id is captured by the click
    /// lambda. With no match at all, the button reads "Not Set" and -1 is captured, so the click
    /// starts listening with nothing recorded for replacement.
    /// </summary>
    void SetupRemapButton(Button button, AxisRange actionRange)
    {
        //Find the map; try keyboard first, then mouse
        int actionElementMapId = -1;

        for (int i = 0; i < 2; i++)
        {
            ControllerType type = i == 0 ? ControllerType.Keyboard : ControllerType.Mouse;

            foreach (var map in Singleton<PlayerInputController>.Instance.RewiredPlayer.controllers.maps.GetMap(type, 0, "Default", "Default").ElementMapsWithAction(action.id))
            {
                if (map.ShowInField(actionRange))
                {
                    // The element's identifier name serves as the key in the InputMapping table.
                    button.GetComponentInChildren<TextMeshProUGUI>().text = ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation("InputMapping", map.elementIdentifierName);
                    actionElementMapId = map.id;
                    break;
                }
            }

            if (actionElementMapId >= 0)
            {
                break;
            }
        }

        //No actionmaps with this ID found
        if (actionElementMapId == -1)
        {
            button.GetComponentInChildren<TextMeshProUGUI>().text = "Not Set";
        }

        // RedrawButtons runs on every enable, language change and stop. Without clearing the
        // listeners first, each redraw would add another remap handler.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => OnInputFieldClicked(button, actionElementMapId, actionRange));
    }

    //Called when the input field of an ActionElementMap is clicked, signals intent to remap
    //The ActionElementMap in question is stored in actionElementMapToReplace
    void OnInputFieldClicked(Button button, int actionElementMapToReplaceId, AxisRange actionRange)
    {
        // Finds which Default/Default map holds the element being replaced. An id of -1 matches
        // neither map, so remapped stays false.
        ControllerMap keyboardMap = Singleton<PlayerInputController>.Instance.RewiredPlayer.controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default");
        ControllerMap mouseMap = Singleton<PlayerInputController>.Instance.RewiredPlayer.controllers.maps.GetMap(ControllerType.Mouse, 0, "Default", "Default");
        ControllerMap controllerMapToChange;

        //If we're about to remap an ActionElementMap we need to know what ActionElementMap it is and where it lives, so we can delete it later
        if (keyboardMap.ContainsElementMap(actionElementMapToReplaceId))
        {
            controllerMapToChange = keyboardMap;
        }
        else if (mouseMap.ContainsElementMap(actionElementMapToReplaceId))
        {
            controllerMapToChange = mouseMap;
        }
        else
        {
            controllerMapToChange = null;
        }

        // Reset on each click so that an earlier session's target is never deleted.
        remapped = false;

        if (controllerMapToChange != null)
        {
            remapped = true;
            remapActionElementMapID = actionElementMapToReplaceId;
            remapControllerMap = controllerMapToChange;
        }

        StartCoroutine(StartListeningDelayed(button, keyboardMap, mouseMap, actionElementMapToReplaceId, actionRange));
    }

    IEnumerator StartListeningDelayed(Button button, ControllerMap keyboardMap, ControllerMap mouseMap, int actionElementMapToReplaceId, AxisRange actionRange)
    {
        // Realtime wait, so it still elapses while the game is paused with timeScale at 0.
        yield return new WaitForSecondsRealtime(0.1f);
        // Only the keyboard map is given to the mapper. If the element being replaced lives in the
        // mouse map, it is not found here and is instead deleted in OnInputMapped through
        // remapControllerMap.
        inputMapper_keyboard.Start(new InputMapper.Context()
        {
            actionId = this.ActionID,
            controllerMap = keyboardMap,
            //Thing that makes it so positive/negative half axes only set their own part of the axis.
            actionRange = actionRange,
            actionElementMapToReplace = keyboardMap.GetElementMap(actionElementMapToReplaceId)
        });

        // UI maps stay off while listening, so the pressed input does not also drive menu
        // navigation; OnStopped turns them back on.
        Singleton<PlayerInputController>.Instance.RewiredPlayer.controllers.maps.SetMapsEnabled(false, "UI");

        button.GetComponentInChildren<TextMeshProUGUI>().text = ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation("InputMapping", waitingKey, true);
        // The button stays disabled until ButtonReenableRoutine, so further clicks cannot start a
        // second session.
        button.enabled = false;
    }

    /// <summary>
    /// Runs when the pressed element is already bound, and always answers Replace. Only the first
    /// conflict is used: its action, pole and inversion become the new owner of this action's old
    /// element, key and modifiers. The result is stored in swapReassignment and swapControllerMap,
    /// and OnInputMapped applies it, so the two actions trade bindings.
    /// </summary>
    void OnConflictFound(InputMapper.ConflictFoundEventData data)
    {
        Debug.Log(data);

        ActionElementMap newMap = new ActionElementMap(data.conflicts[0].elementMap);
        ActionElementMap existingMap;
        bool wasEmpty = false;
        ElementAssignmentType elementAssignmentType = ElementAssignmentType.FullAxis;

        ControllerMap existingMapController = null;

        // Nothing is being replaced, so the keyboard map is searched for this action's binding on
        // the same pole to give to the displaced action.
        if (data.assignment.elementMap == null) //Trying to assign an empty element
        {
            wasEmpty = true;
            //Find the existing Element Map and save it
            Debug.Log("Conflict for " + data.assignment.controllerType.ToString());

            ControllerMap keyboardMap = Singleton<PlayerInputController>.Instance.RewiredPlayer.controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default");
            ActionElementMap existingElementMap = null;
            for (int i = 0; i < keyboardMap.AllMaps.Count; i++)
            {
                if (keyboardMap.AllMaps[i].actionId == data.assignment.action.id && keyboardMap.AllMaps[i].axisContribution == data.assignment.axisContribution)
                {
                    existingElementMap = keyboardMap.AllMaps[i];
                    existingMapController = keyboardMap;
                    break;
                }
            }

            // This action has nothing on that pole to hand over, so the conflicting binding is
            // simply replaced.
            if (existingElementMap == null)
            {
                data.responseCallback(InputMapper.ConflictResponse.Replace);
                return;
            }
            // The assignment type chosen below is applied to the swap only in this empty-element
            // case.
            existingMap = new ActionElementMap(existingElementMap);

            if (data.assignment.controllerType == ControllerType.Keyboard)
            {
                elementAssignmentType = ElementAssignmentType.SplitAxis;
            }
            else
            {
                elementAssignmentType = ElementAssignmentType.FullAxis;
            }
        }
        else
        {
            existingMap = new ActionElementMap(data.assignment.elementMap);
        }

        // Action, pole and inversion come from the conflicting binding, while range, element, key
        // and modifiers come from this action's old binding.
        int actionID = newMap.actionId;
        Pole axisContribution = newMap.axisContribution;
        bool invert = newMap.invert;

        AxisRange axisRange = existingMap.axisRange;
        ControllerElementType elementType = existingMap.elementType;
        int elementIdentifierId = existingMap.elementIdentifierId;
        KeyCode keyCode = existingMap.keyCode;
        ModifierKeyFlags modifierKeyFlags = existingMap.modifierKeyFlags;

        // The swap is written into the map where the old binding was found, or else into the map
        // the assignment targets.
        if (existingMapController != null)
        {
            swapControllerMap = existingMapController;
        }
        else
        {
            swapControllerMap = data.assignment.controllerMap;
        }

        swapReassignment = ElementAssignment.CompleteAssignment(data.conflicts[0].controllerType, elementType, elementIdentifierId, axisRange, keyCode, modifierKeyFlags, actionID, axisContribution, invert);

        if (wasEmpty)
        {
            swapReassignment.type = elementAssignmentType;
        }

        // Replace lets the mapper complete the new binding; the recorded swap is applied
        // afterwards in OnInputMapped.
        data.responseCallback(InputMapper.ConflictResponse.Replace);
    }

    /// <summary>
    /// Ends the session, then applies the deferred edits. The old element is deleted only when the
    /// new binding landed in a different controller map than the one that held it. The recorded
    /// swap is then written, and the parent ControlRemapScreen, which must exist above this object,
    /// refreshes its visuals.
    /// </summary>
    void OnInputMapped(InputMapper.InputMappedEventData data)
    {
        inputMapper_keyboard.Stop();
        inputMapper_mouse.Stop();

        //If we're currently remapping something, delete the element we're replacing
        if (remapped)
        {
            if (data.actionElementMap.controllerMap != remapControllerMap)
            {
                remapControllerMap.DeleteElementMap(remapActionElementMapID);
            }
        }

        //If we're changing a remap to another mapped element, perform the swap
        if (swapControllerMap != null)
        {
            swapControllerMap.ReplaceOrCreateElementMap(swapReassignment);
            // Cleared so that a later session without a conflict does not apply this swap again.
            swapControllerMap = null;
        }

        GetComponentInParent<ControlRemapScreen>().UpdateButtonVisuals();

    }

    /// <summary>
    /// Called from Start, UpdateText and OnStopped; each button present gets its own axis half.
    /// </summary>
    public void RedrawButtons()
    {
        if (PositiveAxisButton != null)
        {
            SetupRemapButton(PositiveAxisButton, AxisRange.Positive);
        }
        if (NegativeAxisButton != null)
        {
            SetupRemapButton(NegativeAxisButton, AxisRange.Negative);
        }
    }

    /// <summary>
    /// Gives UI input back and shows the current bindings; the buttons come back after a short
    /// delay.
    /// </summary>
    void OnStopped(InputMapper.StoppedEventData data)
    {
        Singleton<PlayerInputController>.Instance.RewiredPlayer.controllers.maps.SetMapsEnabled(true, "UI");
        RedrawButtons();
        StartCoroutine(ButtonReenableRoutine());
    }

    /// <summary>
    /// Waits 0.1 s of real time, unaffected by timeScale 0, before enabling whichever buttons
    /// exist.
    /// </summary>
    IEnumerator ButtonReenableRoutine()
    {
        yield return new WaitForSecondsRealtime(0.1f);
        if (PositiveAxisButton != null)
        {
            PositiveAxisButton.enabled = true;
        }

        if (NegativeAxisButton != null)
        {
            NegativeAxisButton.enabled = true;
        }
    }

    /// <summary>
    /// Translates from the keys saved in Awake, never from the current label text, which already
    /// holds a translation. It then redraws the bindings in the new language.
    /// </summary>
    public override void UpdateText()
    {
        ActionLabel.text = ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation("UI", actionKey, true);
        if (PositiveAxisLabel != null)
        {
            PositiveAxisLabel.text = ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation("UI", positiveAxisKey, true);
        }

        if(NegativeAxisLabel != null)
        {
            NegativeAxisLabel.text = ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation("UI", negativeAxisKey, true);
        }

        RedrawButtons();
    }

    private void OnEnable()
    {
        UpdateText();
    }
}
