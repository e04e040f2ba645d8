// Test helper: a fresh engine with the host's scene setups and the game's resources, and a fresh data folder.
using System;
using System.IO;
using UnityEngine;

public static class TestGame
{
    public static string Start(string scene = null)
    {
        string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        string here = AppContext.BaseDirectory;
        Engine.Writer = null;
        Engine.Configure(Path.Combine(here, "Resources"), Path.Combine(here, "Scenes"), data);
        if (scene != null) Engine.LoadScene(scene);
        return data;
    }
}
