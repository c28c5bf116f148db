// The host: plays Unity's part around the game's scripts. Registers the project's build settings, loads
// scene 0, then reads commands, one a line, from standard input (see README.md).
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        BuildSettings.Register();
        EngineHost.LoadSceneNow(0);
        // Each command that changes state is followed by this same 0.02-second frame, and so is
        // the first load, before any input is read.
        EngineHost.Frame(0.02f);
        // If int.Parse in load or float.Parse in wait throws, the exception leaves Play, but the
        // finally still saves PlayerPrefs.
        try { Play(); }
        // As Unity's player does when the application quits.
        finally { PlayerPrefs.Save(); }
    }

    static void Play()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped before the echo, so they never
            // show up in the output.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // The command is the text before the first space, and the argument is the trimmed
            // rest; a line with no space gets an empty argument.
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "quit": return;
                case "load":
                    UnityEngine.SceneManagement.SceneManager.LoadScene(int.Parse(arg));
                    EngineHost.Frame(0.02f);
                    break;
                case "click":
                    // Click returns null on success and otherwise a reason; the frame runs in both
                    // cases.
                    var refused = EngineHost.Click(arg);
                    if (refused != null) Console.WriteLine("(refused: " + refused + ")");
                    EngineHost.Frame(0.02f);
                    break;
                case "set":
                    // Splitting at the last space lets the name hold spaces: "set My Slider 0.5"
                    // sets "My Slider" to 0.5. A bad value prints the usage and runs no frame.
                    var last = arg.LastIndexOf(' ');
                    if (last < 0 || !float.TryParse(arg.Substring(last + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out var value)) { Console.WriteLine("(set NAME VALUE)"); break; }
                    refused = EngineHost.Set(arg.Substring(0, last), value);
                    if (refused != null) Console.WriteLine("(refused: " + refused + ")");
                    EngineHost.Frame(0.02f);
                    break;
                case "key":
                    // An unknown key name runs no frame.
                    if (Enum.TryParse(arg, out KeyCode key)) { EngineHost.PressKey(key); EngineHost.Frame(0.02f); }
                    else Console.WriteLine("(unknown key " + arg + ")");
                    break;
                case "wait":
                    EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "show":
                    Console.WriteLine(EngineHost.Screen());
                    break;
                default:
                    Console.WriteLine("(commands: load N, click NAME, set NAME VALUE, key KEY, wait SECONDS, show, quit)");
                    break;
            }
        }
    }
}
