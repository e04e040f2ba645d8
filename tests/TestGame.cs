// Test helper: a fresh engine with the host's scene setups and the game's resources, a fresh data folder, and the server stand-in.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

public static class TestGame
{
    private static WebApplication server;

    public static string Here { get { return AppContext.BaseDirectory; } }

    /// <summary>The server stand-in's data folder (gifts, campaigns, saves), once StartServer has run.</summary>
    public static string ServerData { get; private set; }

    /// <summary>Resets the engine onto a new data folder (a new device) and loads the scene, if one is named.</summary>
    public static string Start(string scene = null, string data = null)
    {
        data = data ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Engine.Writer = null;
        Engine.Configure(Path.Combine(Here, "Resources"), Path.Combine(Here, "Scenes"), data);
        ForgetDestroyedSingletons();
        // A reset drops billing's pending answer, which would leave the game waiting for it.
        typeof(Initializer).GetField("unibillInitializing", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        // A level left in mid-run keeps its ice creams for the map's count-up; a new process has none.
        Icecream.SessionIcecreams = 0;
        if (scene != null) Engine.LoadScene(scene);
        return data;
    }

    /// <summary>Start on the data folder as a new process would: the login state and the save events that VelviTix and CloudPlayerPrefs keep in statics are empty.</summary>
    public static string StartLoggedOut(string data = null)
    {
        data = Start(null, data);
        VelviTix.IsLoggedIn = false;
        VelviTix.IsLoggingIn = false;
        CloudPlayerPrefs.useGoogleSave = false;
        foreach (var e in new[] { (typeof(VelviTix), "OnLogin"), (typeof(CloudPlayerPrefs), "OnCloudLoad"), (typeof(CloudPlayerPrefs), "OnCloudSave") })
            e.Item1.GetField(e.Item2, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        return data;
    }

    /// <summary>Starts the game's server stand-in on the config's loopback address, once per test run.</summary>
    public static void StartServer()
    {
        if (server != null) return;
        string url = Backend.BackendServer.ReadConfigUrl(Path.Combine(Here, "Resources", "VelviTix", "config.json"));
        Engine.Hosts["www.google.com"] = url;
        string shared = Path.Combine(Here, "Resources", "SharedPlayerPrefs.bytes");
        ServerData = Path.Combine(Path.GetTempPath(), "game-tests", "server-" + Guid.NewGuid().ToString("N"));
        server = Backend.BackendServer.Start(url, ServerData, File.Exists(shared) ? shared : null);
    }

    /// <summary>The game keeps singletons in statics; after a reset they point at destroyed objects, as after a new start they would be empty.</summary>
    private static void ForgetDestroyedSingletons()
    {
        foreach (Type type in typeof(DeltaTime).Assembly.GetTypes())
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.ContainsGenericParameters) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly && f.GetValue(null) is UnityEngine.Object o && !o) f.SetValue(null, null);
            }
    }

    /// <summary>Taps the named object as the host's `tap NAME` does; the test fails when it is not on screen.</summary>
    public static void Tap(string name) { Assert.True(Engine.TapObject(name), name + " is not on screen"); }

    /// <summary>The saved ice creams (500 in a new save).</summary>
    public static int Icecreams() { return CloudPlayerPrefs.Ptr().GetInt("icecreams", 500); }

    public static bool Printed(string text) { return Engine.Output.Exists(l => l.Contains(text)); }

    /// <summary>Runs the host as its own process (a fresh start of the game) on the scene and data folder, feeds it the commands, and returns what it printed.</summary>
    public static string RunHost(string scene, string data, params string[] commands)
    {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        foreach (string arg in new[] { Path.Combine(Here, "Host.dll"), scene, "--data", data }) info.ArgumentList.Add(arg);
        using (Process host = Process.Start(info))
        {
            var error = host.StandardError.ReadToEndAsync();
            foreach (string command in commands) host.StandardInput.WriteLine(command);
            host.StandardInput.Close();
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            return output + error.Result;
        }
    }
}
