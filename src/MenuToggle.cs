/*
 * A selector that cycles through a fixed list of named values, for on/off switches and enum-like
 * settings. InitalizeToggle sets the names (Off/On by default, or given names split at capitals)
 * and the stored index. The increase and decrease buttons wrap the index with Util.Mod and raise
 * OnValueChanged, which also redraws the text. UpdateText translates the current value name and
 * the label from the UI table, and shows ERROR when the index is past the end.
 */
using System;
using TMPro;
using UnityEngine;

public class MenuToggle : MenuInteractable
{
    public TextMeshProUGUI ToggleText;
    public TextMeshProUGUI LabelText;

    /// <summary>
    /// Index into valueNames. valueCount is the number of names and stays 0 until InitalizeToggle
    /// runs.
    /// </summary>
    int toggleValue;
    int valueCount;
    public string[] valueNames { get; private set; }

    #region EventHandlers
    public delegate void MenuToggleHandler();
    public event MenuToggleHandler OnValueChanged;
    #endregion

    private string labelKey;
    public bool ignoreLocalization;

    void Start()
    {
        // The redraw is hooked to OnValueChanged, so external subscribers such as
        // InputScreen.SetLookInvert and the redraw both run on each change.
        OnValueChanged += Event_OnValueChanged;
        UpdateText();
    }

    void OnEnable()
    {
        // Skipped before InitalizeToggle, so enabling an uninitialized toggle logs nothing.
        if(valueNames != null)
        {
            UpdateText();
        }
    }

    void Event_OnValueChanged()
    {
        UpdateText();
    }

    /// <summary>
    /// Only 0 and 1 map to a bool; any other index logs an error and returns false.
    /// </summary>
    public bool GetValueAsBool()
    {
        if(toggleValue == 0)
        {
            return false;
        }else if(toggleValue == 1)
        {
            return true;
        }

        //How did we get here?
        Debug.LogError("Toggle value is outside of bool range! This shoulden't happen!", gameObject);
        return false;
    }

    public int GetValueAsInt()
    {
        return toggleValue;
    }

    /// <summary>
    /// Each number becomes its decimal text, for example {720, 1080} gives "720" and "1080". Digits
    /// have no capitals, so the name splitting leaves them unchanged.
    /// </summary>
    public void InitalizeToggle(int savedValue, int[] displayNumbers)
    {
        //Convert int array to string array
        string[] names = new string[displayNumbers.Length];
        for(int i = 0; i <  displayNumbers.Length; i++)
        {
            names[i] = displayNumbers[i].ToString();
        }

        InitalizeToggle(savedValue, names);
    }

    /// <summary>
    /// Initializes the toggle and sets the starting value.
    /// </summary>
    /// <param name="enumNames">The names of the possible states in the toggle. If left null the toggle will simply just toggle between on/off.</param>
    public void InitalizeToggle(int savedValue, string[] enumNames = null)
    {
        if (enumNames == null)
        {
            valueCount = 2;

            valueNames = new string[2];
            valueNames[0] = "Off";
            valueNames[1] = "On";
        }
        else
        {
            //Go through each name and insert a space before any of the capital letters (except for the first one)
            for (int i = 0; i < enumNames.Length; i++)
            {
                // Inserts a space before each uppercase letter and trims the leading one:
                // "FullScreen" becomes " Full Screen", then "Full Screen". The caller's array is
                // changed in place and kept as valueNames.
                enumNames[i] = System.Text.RegularExpressions.Regex.Replace(enumNames[i], @"(\p{Lu})", " $1").TrimStart();
            }

            valueCount = enumNames.Length;
            valueNames = enumNames;
        }

        // Negative indices are reset to 0, while indices past the end are kept and shown as ERROR
        // by UpdateText.
        if (savedValue < 0)
        {
            Debug.LogError("Saved value for " + gameObject.name + " setting is less than 0! Resetting...", gameObject);
            savedValue = 0;
        }

        toggleValue = savedValue;

        // The label key is read only once, so initializing again after a translation keeps the
        // original key.
        if (string.IsNullOrEmpty(labelKey))
        {
            labelKey = LabelText.text;
        }

        UpdateText();
    }

    public override void UpdateText()
    {
        if (valueNames == null || valueNames.Length == 0)
        {
            Debug.LogError("No value names set for menu toggle " + gameObject.name);           
            return;
        }

        if (toggleValue < 0)
        {
            Debug.LogError("Toggle value is negative? How'd this happen? " + gameObject.name);
            toggleValue = 0;
        }

        // An index past the last name shows ERROR instead of indexing the array.
        if(toggleValue >= valueNames.Length)
        {
            Debug.LogError("Toggle Value is larger than value names on toggle" + gameObject.name + " ! Toggle Value: " + toggleValue + " Value Names Length: " + valueNames.Length, gameObject);
            ToggleText.text = "ERROR";
        }else
        {
            try
            {
                ToggleText.text = ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation("UI", valueNames[toggleValue], true);
            }catch
            {
                Debug.LogError("I swear to fuxing god if this somehow throws an out of range error again... ValueNames: " + valueNames + " ValueCount: " + valueCount);
            }
        }

        LabelText.text = ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation("UI", labelKey, true);
    }
    
    public void Button_IncreaseToggleValue()
    {
        // valueCount is 0 before InitalizeToggle, and the guard leaves the index untouched until
        // names exist.
        if (valueCount == 0)
        {
            Debug.LogError("Value count for " + gameObject.name + " is 0!", gameObject);
            return;
        }

        // Util.Mod wraps the index within valueCount. Example: with 3 values, 2 + 1 gives Mod(3,
        // 3) = 0.
        toggleValue = Util.Mod(toggleValue + 1, valueCount);

        if(OnValueChanged != null)
        {
            OnValueChanged();
        }
    }

    public void Button_DecreaseToggleValue()
    {
        if (valueCount == 0)
        {
            Debug.LogError("Value count for " + gameObject.name + " is 0!", gameObject);
            return;
        }

        toggleValue = Util.Mod(toggleValue - 1, valueCount);

        if (OnValueChanged != null)
        {
            OnValueChanged();
        }
    }
}
