// The start: registers the scenes, loads Title as a built game does, and plays typed commands as the player's keyboard and mouse, with frames at 60 a second between them.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        // The DORVODOR_DATA environment variable sets the save folder, and a "--data <dir>"
        // argument overrides it; a trailing "--data" with no value is ignored and the environment
        // value stays.
        string data = Environment.GetEnvironmentVariable("DORVODOR_DATA");
        int at = Array.IndexOf(args, "--data");
        if (at >= 0 && at + 1 < args.Length) data = args[at + 1];
        // Either source left empty keeps the engine's own persistent data path.
        if (!string.IsNullOrEmpty(data)) Engine.PersistentDataPath = Path.GetFullPath(data);

        Scenes.Register();
        // Title loads, and one second of frames then runs so its scene is built before the first
        // command is read.
        SceneManager.LoadScene(SceneLoadManager.TITLE);
        Engine.Run(1f);
        string line;
        // Reading stops when a command quits or standard input ends, and Application.Quit then
        // runs either way.
        while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
        {
            Do(line);
            if (!Engine.HasQuit) Engine.Run(1f);
        }
        Application.Quit();
        Console.WriteLine("Quit");
        return 0;
    }

    /// <summary>Plays one typed command: click, ui, key, hold, type, wait or quit.</summary>
    public static void Do(string line)
    {
        // The line splits into at most two parts, so "ui Options Back" gives the command "ui" and
        // the name "Options Back" with its space kept.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        string arg = words.Length > 1 ? words[1].Trim() : "";
        Console.WriteLine("> " + line.Trim() + "   [" + Engine.ActiveScene + (Time.timeScale == 0f ? ", paused" : "") + "]");
        // Only "hold" reads these space-separated arguments.
        string[] args = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "click": Click(arg); break;
            case "ui":
                GameObject go = GameObject.Find(arg);
                if (go == null) Console.WriteLine("No object named " + arg);
                else Engine.ClickUI(go);
                break;
            case "key":
                // One frame passes with the key down and one after its release, so scripts polling
                // for a press and then a release each see their frame.
                if (!Key(arg, out KeyCode key)) break;
                Engine.PressKey(key);
                Engine.Frame();
                Engine.ReleaseKey(key);
                Engine.Frame();
                break;
            case "hold":
                // The usage line is printed here, and the next line's check then ends the command.
                // Key and Seconds print their own errors.
                if (args.Length != 2) Console.WriteLine("hold <KeyCode> <seconds>");
                if (args.Length != 2 || !Key(args[0], out KeyCode held) || !Seconds(args[1], out float seconds)) break;
                Engine.PressKey(held);
                Engine.Run(seconds);
                Engine.ReleaseKey(held);
                Engine.Frame();
                if (PlayerInputController.Instance != null) Console.WriteLine("Player at " + PlayerInputController.Instance.transform.position);
                break;
            case "type": Engine.Type(arg); Engine.Frame(); break;
            case "wait": if (Seconds(arg, out float wait)) Engine.Run(wait); break;
            case "quit": Application.Quit(); break;
            default: Console.WriteLine("Unknown command: " + words[0] + " (click, ui, key, hold, type, wait, quit)"); break;
        }
    }

    /// <summary>Aims the mouse through the main camera at the centre of the object's collider, lets a frame pass so the player's raycast finds it, then presses and releases the click action (the left button).</summary>
    static void Click(string name)
    {
        GameObject go = GameObject.Find(name);
        Collider collider = go == null ? null : go.GetComponent<Collider>();
        if (collider == null || Camera.main == null)
        {
            Console.WriteLine("No clickable object named " + name);
            return;
        }
        // A box collider's centre is an offset in local space, so it is moved into world space.
        // Other colliders aim at the object's position.
        Vector3 center = collider is BoxCollider box ? go.transform.TransformPoint(box.center) : go.transform.position;
        Engine.SetMousePosition(Camera.main.WorldToScreenPoint(center));
        Engine.Frame();
        Engine.PressMouse(0);
        Engine.Frame();
        Engine.ReleaseMouse(0);
        Engine.Frame();
    }

    static bool Key(string name, out KeyCode key)
    {
        // Enum.TryParse also accepts numbers, so IsDefined is needed to reject text such as "9999"
        // that names no key.
        if (Enum.TryParse(name, true, out key) && Enum.IsDefined(key)) return true;
        Console.WriteLine("No key named " + name);
        return false;
    }

    static bool Seconds(string text, out float seconds)
    {
        // The invariant culture reads "0.5" the same under any locale. Negative values, and empty
        // text from a bare "wait", are rejected.
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0f) return true;
        Console.WriteLine("Not a number of seconds: " + text);
        return false;
    }
}
