using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "TapeEvent", menuName = "Dorvodor/TapeEvent", order = 100)]
public class TapeEvent : ScriptableObject
{
    /// <summary>
    /// Maps each parameterless listener to its wrapper, so RemoveListener(Action) can find the
    /// wrapper to remove.
    /// </summary>
    private Dictionary<Action, Action<TapeEvent>> subscriberDictionary = new Dictionary<Action, Action<TapeEvent>>();
    List<Action<TapeEvent>> subscribers = new List<Action<TapeEvent>>();

    public TapeEventSignal[] signals;

    //Special event for level editor, does not get triggered by the user is expected.
    public static System.Action<TapeEventSignal> onTransmitAnySignal;

    public System.Action<TapeEventSignal> onTransmitSignal;

    public System.Action<TapeEvent, TapeEventSignal> onReceiveSignal;
    /// <summary>
    /// Every event that has gained a subscriber is listed here, so its listeners can be cleared
    /// when a scene loads.
    /// </summary>
    public static List<TapeEvent> ClearEventsOnLoad = new List<TapeEvent>();

    public void Run()
    {
        Debug.Log("Running TapeEvent: " + name, this);

        // A copy is walked, so a listener that removes itself while it runs does not make the
        // next one be skipped.
        List<Action<TapeEvent>> running = new List<Action<TapeEvent>>(subscribers);
        for (int i = 0; i < running.Count; i++)
        {
            // A destroyed Unity object's ToString gives "null". Its subscriptions are dropped here
            // instead of being called. A static method has no target and is called.
            if (running[i].Target?.ToString() == "null")
            {
                subscribers.Remove(running[i]);
                continue;
            }
            running[i]?.Invoke(this);
        }

        if (signals == null)
        {
            Debug.LogWarning("Signals are null: " + name);
            return;
        }

        for (int i = 0; i < signals.Length; i++)
        {
            onTransmitAnySignal?.Invoke(signals[i]);
            onTransmitSignal?.Invoke(signals[i]);

            // Each signal is passed to the onReceiveSignal of its target event, with this event as
            // the sender.
            if (signals[i].tapeEvent?.onReceiveSignal != null)
            {
                signals[i].tapeEvent.onReceiveSignal?.Invoke(this, signals[i]);
            }
        }
    }

    public void AddListener(System.Action listener)
    {
        // The same listener delegate added again stays registered once.
        if (subscriberDictionary.ContainsKey(listener))
        {
            return;
        }

        System.Action<TapeEvent> subscriber = (TapeEvent tapeEvent) =>
        {
            listener?.Invoke();
        };

        AddListener(subscriber);
        subscriberDictionary.Add(listener, subscriber);
        return;
    }

    public void AddListener(System.Action<TapeEvent> listener)
    {
        if (subscribers.Count > 0)
        {
            // Walks backwards so RemoveAt does not skip entries.
            for (int i = subscribers.Count - 1; i >= 0; i--)
            {
                if (subscribers[i].Target?.ToString() == "null")
                {
                    subscribers.RemoveAt(i);
                    continue;
                }

                // If this event has the same method and the same target or the same target is a Puzzle with the same name, or the target is a SeeNSayPanel with the same name
                if ((subscribers[i].Method == listener.Method
                        && (subscribers[i].Target == listener.Target
                            || ((listener.Target?.GetType() == typeof(Puzzle) && subscribers[i].Target?.GetType() == typeof(Puzzle)) && ((subscribers[i].Target as Puzzle).Name == (listener.Target as Puzzle).Name))))
                    || (listener.Target?.GetType() == typeof(SeeNSayPanel) && subscribers[i].Target?.GetType() == typeof(SeeNSayPanel)) && ((subscribers[i].Target as SeeNSayPanel).Name == (listener.Target as SeeNSayPanel).Name))
                {
                    subscribers[i] = listener;
                    return;
                }
            }
        }
        subscribers.Add(listener);

        if (!ClearEventsOnLoad.Contains(this))
        {
            ClearEventsOnLoad.Add(this);
        }
    }

    /// <summary>
    /// Removes all listeners from this event.
    /// </summary>
    public void ClearListeners()
    {
        subscribers.Clear();
        subscriberDictionary.Clear();
    }

    public void RemoveListener(System.Action listener)
    {
        if (subscriberDictionary.ContainsKey(listener))
        {
            subscribers.Remove(subscriberDictionary[listener]);
            subscriberDictionary.Remove(listener);
        }
    }

    public void RemoveListener(System.Action<TapeEvent> listener)
    {
        // Removal uses delegate equality, so only a delegate with the same method and target is
        // removed.
        subscribers.Remove(listener);
    }
}

[Serializable]
public class TapeEventSignal
{
    public TapeEvent tapeEvent;
    public string[] values;

    //
    // Summary:
    //     Parses the value at the given index and returns an integer.
    //
    // Parameters:
    //   index:
    //     Index of the value to parse.
    //
    public int GetIntValue(int index = 0)
    {
        // Throws on a missing index or text that is not a number. Parsing uses the current
        // culture.
        return int.Parse(values[index]);
    }

    //
    // Summary:
    //     Parses the value at the given index and returns a float.
    //
    // Parameters:
    //   index:
    //     Index of the value to parse.
    public float GetFloatValue(int index = 0)
    {
        return float.Parse(values[index], System.Globalization.CultureInfo.InvariantCulture);
    }

    public string GetStringValue(int index = 0)
    {
        return values[index];
    }

    public bool GetBoolValue(int index = 0)
    {
        return bool.Parse(values[index]);
    }
}
