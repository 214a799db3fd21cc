/*
 * Tracks whether a panel is active from two tape events: Initalize subscribes SetPanelActive to
 * the enable event and SetPanelInactive to the disable event, but logs an error and subscribes
 * neither if either event is null.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]    
public class SeeNSayPanel
{
    public string Name;

    public TapeEvent PanelEnableEvent;

    public TapeEvent PanelDisableEvent;

    /// <summary>
    /// Stays false until the enable event fires.
    /// </summary>
    public bool IsActive = false;

    public FMODUnity.EventReference SeeNSayPanelSoundFmodEvent;


    public void Initalize()
    {
        if (PanelEnableEvent == null)
        {
            Debug.LogError("SeeNSay Panel " + Name + " has a null enable tape event!");
            return;
        }

        if (PanelDisableEvent == null)
        {
            Debug.LogError("SeeNSay Panel " + Name + " has a null disable tape event!");
            return;
        }
        PanelEnableEvent.AddListener(SetPanelActive);
        PanelDisableEvent.AddListener(SetPanelInactive);
    }

    public void SetPanelActive()
    {
        Debug.Log("Enabling SeeNSay panel " + Name);
        IsActive = true;
    }

    public void SetPanelInactive()
    {
        Debug.Log("Disabling SeeNSay panel " + Name);
        IsActive = false;
    }

}
