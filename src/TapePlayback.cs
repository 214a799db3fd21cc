/*
 * Holds the data for one tape video. TapeVideo is an asset made from the asset menu; it carries
 * the clip, subtitles, playback flags and a list of VideoScrubEvents. Each VideoScrubEvent groups
 * TapeEvents under one frame number. The Add, Remove and Get methods keep to one entry per frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

[System.Serializable]
public class VideoScrubEvent
{
    public long AtFrame;
    public List<TapeEvent> Events = new List<TapeEvent>();
}

[CreateAssetMenu(fileName = "TapeVideo", menuName = "Dorvodor/TapeVideo", order = 100)]
public class TapeVideo : ScriptableObject
{
    public VideoClip VideoClip;
    public TextAsset SubtitleFile;
    public string SubtitleCategory;
    public bool Skippable = true;
    public bool Pauseable = true;
    [HideInInspector]
    public float EndLoopTime = 3.3f;
    public List<VideoScrubEvent> ScrubEvents = new List<VideoScrubEvent>();

    /// <summary>
    /// If the frame already has an entry, a null slot is appended to it, to be filled in later.
    /// Otherwise a new entry is created with one null slot.
    /// </summary>
    public void AddEventAtFrame(long frame)
    {
        for (int i = 0; i < ScrubEvents.Count; i++)
        {
            if (ScrubEvents[i].AtFrame == frame)
            {
                ScrubEvents[i].Events.Add(null);
                return;
            }
        }

        VideoScrubEvent scrubEvent = new VideoScrubEvent();
        scrubEvent.AtFrame = frame;
        scrubEvent.Events.Add(null);
        ScrubEvents.Add(scrubEvent);
    }

    /// <summary>
    /// Drops the last event slot at the frame. If none are left, the whole entry is removed, so
    /// empty frames do not remain in the list.
    /// </summary>
    public void RemoveEventAtFrame(long frame)
    {
        for (int i = 0; i < ScrubEvents.Count; i++)
        {
            if (ScrubEvents[i].AtFrame == frame)
            {
                ScrubEvents[i].Events.RemoveAt(ScrubEvents[i].Events.Count - 1);
                // Its empty, remove from the list
                if (ScrubEvents[i].Events.Count == 0)
                {
                    ScrubEvents.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Returns the first entry whose frame matches, or null if the frame has no events.
    /// </summary>
    public VideoScrubEvent GetEventAtFrame(long frame)
    {
        for (int i = 0; i < ScrubEvents.Count; i++)
        {
            if (ScrubEvents[i].AtFrame == frame)
            {
                return ScrubEvents[i];
            }
        }

        return null;
    }
}
