/*
 * Unit checks on data types with no scene: TapeEvent listener dispatch and signal forwarding, SRT
 * subtitle parsing into timed blocks, and SimpleJSON text round trips and binary writing.
 */
using System.Globalization;
using System.IO;
using I2.Loc.SimpleJSON;
using UnityEngine;
using Xunit;

public class DataTests : EngineTest
{
    [Fact]
    public void TapeEventCallsListenersAndForwardsSignals()
    {
        var tapeEvent = ScriptableObject.CreateInstance<TapeEvent>();
        var target = ScriptableObject.CreateInstance<TapeEvent>();
        // Every Run forwards one signal carrying "7" to target, adding 7 to received.
        tapeEvent.signals = new[] { new TapeEventSignal { tapeEvent = target, values = new[] { "7" } } };
        int calls = 0, received = 0;
        System.Action listener = () => calls++, once = null;
        // Once removes itself during its first call. The first Run adds 10 + 1 = 11, and later
        // Runs reach only listener.
        once = () => { calls += 10; tapeEvent.RemoveListener(once); };
        tapeEvent.AddListener(once);
        tapeEvent.AddListener(listener);
        tapeEvent.AddListener(System.GC.KeepAlive); // a static method: its delegate has no target
        target.onReceiveSignal = (sender, signal) => received += signal.GetIntValue();

        tapeEvent.Run();
        Assert.Equal((11, 7), (calls, received));
        // Running an event registers it in ClearEventsOnLoad.
        Assert.Contains(tapeEvent, TapeEvent.ClearEventsOnLoad);

        // With no listeners left, calls stays 11 while the signal still forwards, so received goes
        // to 14. Re-adding listener gives 12 and 21.
        tapeEvent.RemoveListener(listener);
        tapeEvent.Run();
        Assert.Equal((11, 14), (calls, received));
        tapeEvent.AddListener(listener);
        tapeEvent.Run();
        Assert.Equal((12, 21), (calls, received));

        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a machine whose decimal separator is a comma
        float value = new TapeEventSignal { values = new[] { "2.5" } }.GetFloatValue();
        // Restored before the assert, so a failed assert does not leave de-DE as the current
        // culture.
        CultureInfo.CurrentCulture = culture;
        Assert.Equal(2.5f, value);
    }

    [Fact]
    public void SrtParserReadsBlocksAndSkipsMalformedLines()
    {
        // The file is written under Resources and loaded by name without extension. Block 1 is
        // valid. The stray "x" line and block 2's bad time line are skipped, and the later time
        // line with Bye forms the second block.
        File.WriteAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "TestSubtitles.srt"),
            "1\n00:00:01,000 --> 00:00:02,500\nHello\nthere\n\nx\n2\nnot a time\n00:00:03,000 --> 00:00:04,000\nBye");
        var parser = new SRTParser("TestSubtitles");
        // Deleted straight after construction, so the parser must read the file when it is
        // constructed.
        File.Delete(Path.Combine(System.AppContext.BaseDirectory, "Resources", "TestSubtitles.srt"));

        Assert.Equal(2, parser._subtitles.Count);
        // Multi-line text is joined with CRLF, including a trailing one.
        Assert.Equal((1d, 2.5d, "Hello\r\nthere\r\n"), (parser._subtitles[0].From, parser._subtitles[0].To, parser._subtitles[0].Text));
        // Before the first block the Blank block is returned, and past the last one null.
        Assert.Same(SubtitleBlock.Blank, parser.GetForTime(0.5));
        Assert.Equal("Bye", parser.GetForTime(3.5).Text);
        Assert.Null(parser.GetForTime(5.0));
        Assert.Null(SRTParser.Load(null));
    }

    [Fact]
    public void SimpleJsonRoundTripsTextAndWritesBinary()
    {
        var root = new JSONClass();
        var list = new JSONArray();
        // A null key appends to the array. The quoted text checks that escaping survives ToString
        // and Parse.
        list.Add(null, "a \"quoted\" word");
        list.Add(null, "2");
        root.Add("Languages", list);
        root["Name"] = "Term";

        JSONNode parsed = JSON.Parse(root.ToString());
        Assert.Equal("Term", parsed["Name"].Value);
        Assert.Equal(2, parsed["Languages"].Count);
        Assert.Equal("a \"quoted\" word", parsed["Languages"][0].Value);

        var stream = new MemoryStream();
        parsed.Serialize(new BinaryWriter(stream));
        // The binary form begins with the Class tag byte.
        Assert.Equal((byte)JSONBinaryTag.Class, stream.ToArray()[0]);
    }
}
