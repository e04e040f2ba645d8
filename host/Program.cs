// The host: plays Unity's part for the game's scripts (loads a scene setup, runs frames, delivers input, dumps the scene).
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// "--data &lt;dir&gt;" sets the data directory, "--debug-build" sets the flag, and any other
    /// word is the scene, with the last one winning; "--data saves level2" loads level2 with its
    /// data in saves.
    /// </summary>
    public static int Main(string[] args)
    {
        string scene = "mainmenu";
        string data = Path.Combine(Directory.GetCurrentDirectory(), "data");
        bool debugBuild = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (args[i] == "--debug-build") debugBuild = true;
            else scene = args[i];
        }
        // Resources and Scenes are found beside the executable, while a relative data path
        // resolves against the current directory.
        string here = AppContext.BaseDirectory;
        Engine.Configure(Path.Combine(here, "Resources"), Path.Combine(here, "Scenes"), Path.GetFullPath(data), debugBuild);
        // The server starts before the first scene loads, and Start returns only once it listens,
        // so the scene's first requests find it.
        StartServer(Path.Combine(here, "Resources"), Path.Combine(Path.GetFullPath(data), "server"));
        Engine.LoadScene(scene);
        string line;
        // QuitRequested is checked before each read, so a quit from the game ends the loop without
        // waiting for more input.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Lines starting with # are comments in command scripts.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (!Run(line)) Console.WriteLine("Unknown command: " + line);
        }
        // Unity writes the PlayerPrefs to disk when the player quits.
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>Brings up the game's server stand-in on the address of the game's config, unless one already listens there.</summary>
    private static void StartServer(string resources, string serverData)
    {
        string url = Backend.BackendServer.ReadConfigUrl(Path.Combine(resources, "VelviTix", "config.json"));
        string shared = Path.Combine(resources, "SharedPlayerPrefs.bytes");
        // The connection check of the game asks a public site; here it asks the server stand-in.
        Engine.Hosts["www.google.com"] = url;
        try
        {
            // The shared prefs file is passed only when it exists.
            Backend.BackendServer.Start(url, serverData, File.Exists(shared) ? shared : null);
        }
        catch (IOException)
        {
            // Kestrel reports a taken address as an IOException; the game then talks to whatever
            // server already listens there.
            Console.WriteLine("A server already listens on " + url);
        }
    }

    /// <summary>Runs one host command; false when it is not one.</summary>
    public static bool Run(string line)
    {
        // The command is split from the unsplit rest, and the rest is split into words; "tap Play
        // Button" gives the rest "Play Button" and two words, but "Play" is no number, so it taps
        // the object named "Play Button".
        string[] w = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string rest = w.Length > 1 ? w[1] : "";
        string[] n = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            case "frames":
                // A malformed number throws here rather than making Run return false.
                Engine.Frame(int.Parse(rest));
                return true;
            case "wait":
                Engine.RunSeconds(F(rest));
                return true;
            case "tap":
                if (n.Length == 2 && float.TryParse(n[0], NumberStyles.Float, CultureInfo.InvariantCulture, out _)) Engine.Tap(F(n[0]), F(n[1]));
                else if (!Engine.TapObject(rest)) Console.WriteLine("Nothing named " + rest + " is on screen");
                return true;
            case "drag":
                Engine.Drag(F(n[0]), F(n[1]), F(n[2]), F(n[3]));
                return true;
            case "touch":
                var at = new Vector2[n.Length / 2];
                // Numbers pair up into points, and an odd last number is dropped; "touch 1 2 3"
                // gives one point (1, 2).
                for (int i = 0; i < at.Length; i++) at[i] = new Vector2(F(n[2 * i]), F(n[2 * i + 1]));
                Engine.Touch(at);
                return true;
            case "release":
                Engine.Release();
                return true;
            case "key":
                // Key names match KeyCode case-insensitively, so "key space" presses Space.
                Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                return true;
            case "click":
                Engine.Click(rest);
                return true;
            case "type":
                Engine.Type(rest);
                return true;
            case "load":
                Engine.LoadScene(rest);
                return true;
            case "dump":
                // Without an argument, Dump gets null.
                Console.Write(Engine.Dump(rest.Length > 0 ? rest : null));
                return true;
        }
        return false;
    }

    /// <summary>
    /// The invariant culture reads "1.5" the same under any system locale.
    /// </summary>
    private static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
