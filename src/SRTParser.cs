/*
 * Parses SRT-style subtitle text into an ordered list of timed blocks and hands them out one at a
 * time as a playback time moves forward. Load splits the text into lines and runs a three-state
 * machine (index, time range, text) that builds SubtitleBlock objects. GetForTime then treats the
 * list as a queue and drops the head once its end time has passed. Because entries are removed, a
 * parser instance can only be read forward; asking for an earlier time later does not bring
 * consumed blocks back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SRTParser
{
    /// <summary>
    /// Shrinks as GetForTime consumes blocks; holds null when Load was given no asset.
    /// </summary>
    public List<SubtitleBlock> _subtitles;

    public SRTParser(string textAssetResourcePath)
    {
        // Resources.Load yields null for a path it can't find, and Load then logs an error and
        // returns null.
        _subtitles = Load(Resources.Load<TextAsset>(textAssetResourcePath));
    }
    
    public SRTParser(TextAsset textAsset)
    {
        _subtitles = Load(textAsset);
    }

    public static List<SubtitleBlock> Load(TextAsset textAsset)
    {
        if (textAsset == null)
        {
            Debug.LogError("Subtitle file is null");
            return null;
        }

        // Read :
        string[] lines = textAsset.text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

        // Parse :
        eReadState state = eReadState.Index;
        // index, times and text carry over between loop iterations, because one block spans
        // several lines.
        List<SubtitleBlock> subtitles = new List<SubtitleBlock>();
        int index = 0;
        double timeFrom = 0d, timeTo = 0d;
        string text = string.Empty;

        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            switch (state)
            {
                case eReadState.Index:
                    // Any line that isn't a whole number, such as a blank line or stray text, is
                    // skipped while an index is awaited.
                    if(!int.TryParse(line, out index))
                        continue;

                    state = eReadState.Time;
                    break;
                case eReadState.Time:
                    // SRT writes milliseconds after a comma, so "00:00:01,500" becomes
                    // "00:00:01.500", which TimeSpan reads as 1.5 seconds.
                    line = line.Replace(',', '.');
                    string[] times = line.Split(new[] { "-->" }, StringSplitOptions.RemoveEmptyEntries);
                    // An unreadable range keeps the parser in the Time state, and it tries the
                    // next line instead.
                    if(times.Length != 2 || !TimeSpan.TryParse(times[0], out TimeSpan from) || !TimeSpan.TryParse(times[1], out TimeSpan to))
                        continue;
                    
                    timeFrom = from.TotalSeconds;
                    timeTo = to.TotalSeconds;
                    state = eReadState.Text;
                    break;
                case eReadState.Text:
                    // The blank line that ends a block is appended too, so "Hello" followed by an
                    // empty line is stored as "Hello\r\n", and real blocks never have empty text.
                    if (text != string.Empty) text += "\r\n";
                    text += line;

                    // A final block without a trailing blank line is still added, but a file that
                    // ends after an index or time line adds nothing for that block.
                    if (string.IsNullOrEmpty(line) || (i == lines.Length - 1)) //end on newline or end of file
                    {
                        subtitles.Add(new SubtitleBlock(index, timeFrom, timeTo, text));
                        text = string.Empty;
                        state = eReadState.Index;
                    }
                    break;
                default:
                    continue;
            }
        }

        return subtitles;
    }

    /// <summary>
    /// Only the head is checked, so one call skips at most one finished block. With blocks 1–2 s,
    /// 3–4 s and 5–6 s and a time of 5.5, the first block is removed and the 3–4 s block is
    /// returned. The next call then removes that block too.
    /// </summary>
    public SubtitleBlock GetForTime(double time)
    {
        if (_subtitles.Count > 0)
        {
            SubtitleBlock next = _subtitles[0];
            if (time >= next.To)
            {
                _subtitles.RemoveAt(0);
                if (_subtitles.Count == 0)
                    return null;
                next = _subtitles[0];
            }
            // Between blocks, the shared empty Blank is returned. Null is returned only once every
            // block is used up.
            if (next.From > time)
                return SubtitleBlock.Blank;

            return next;
        }

        return null;
    }
    
    /// <summary>
    /// Same queue logic for float times.
    /// </summary>
    public SubtitleBlock GetForTime(float time)
    {
        if (_subtitles.Count > 0)
        {
            SubtitleBlock next = _subtitles[0];
            if (time >= next.To)
            {
                _subtitles.RemoveAt(0);
                if (_subtitles.Count == 0)
                    return null;
                next = _subtitles[0];
            }
            if (next.From > time)
                return SubtitleBlock.Blank;

            return next;
        }

        return null;
    }
    
    /// <summary>
    /// Stages of Load's line-by-line state machine.
    /// </summary>
    private enum eReadState
    {
        Index,
        Time,
        Text,
    }
}

public class SubtitleBlock
{
    private static SubtitleBlock _blank;
    /// <summary>
    /// Created on first use and then shared: index 0, zero times and empty text.
    /// </summary>
    public static SubtitleBlock Blank => (_blank ?? (_blank = new SubtitleBlock(0, 0, 0, string.Empty)));


    public int Index { get; }
    public double Length { get; }
    public double From { get; }
    public double To { get; }
    public string Text { get; }


    public SubtitleBlock(int index, double from, double to, string text)
    {
        Index = index;
        From = from;
        To = to;
        // Length is fixed at construction, e.g. from 1.5 to 4.0 gives 2.5.
        Length = to - from;
        Text = text;
    }
}
