/*
 * Each test runs the game against a temporary data folder and a local test server. It drives
 * CloudPlayerPrefs and VelviTix, then checks files under that folder and under
 * TestGame.ServerData, printed log lines and stored values. Calling StartLoggedOut again with the
 * same folder reloads the game from what it saved. Some tests edit the server's files directly to
 * shape what a cloud load returns.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The personal save (local file, pushed after login and load, taken from the server when newer), gifts, the shared config.</summary>
public class CloudSaveTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets the server started first.
    /// </summary>
    public CloudSaveTests() { TestGame.StartServer(); }

    /// <summary>Sets ice creams, raises the save progress and saves; the push logs in and loads first.</summary>
    private static void SaveAndPush(int icecreams)
    {
        CloudPlayerPrefs prefs = CloudPlayerPrefs.Ptr();
        prefs.SetInt("icecreams", icecreams);
        // The progress counter is what a cloud load compares, and Save(true) also pushes. Five
        // frames let the login, the load and the push requests complete.
        prefs.IncreaseSaveProgress();
        prefs.Save(true);
        Engine.Frame(5);
    }

    [Fact]
    public void LoginKeepsThePlayerIdAndTheSaveIsPushedAfterLoad()
    {
        string data = TestGame.StartLoggedOut();
        SaveAndPush(777);

        int id = VelviTix.Ptr().GetPlayerId();
        Assert.True(File.Exists(Path.Combine(data, "CloudPlayerPrefs.save")));
        Assert.True(TestGame.Printed("Login successful! Player id: " + id + " /"));
        Assert.True(TestGame.Printed("personal loaded from cloud"));
        Assert.True(TestGame.Printed("personal saved to cloud: ok"));
        Assert.True(File.Exists(Path.Combine(TestGame.ServerData, "saves", id + ".save")));
        // After the restart on the same folder, the id must still be in PlayerPrefs.
        TestGame.StartLoggedOut(data);
        Assert.Equal(id, PlayerPrefs.GetInt("player_id"));
    }

    [Fact]
    public void WipedDataOnTheSameDeviceGetsThePlayerAndTheSaveBack()
    {
        string first = TestGame.StartLoggedOut();
        SaveAndPush(1234);
        int id = VelviTix.Ptr().GetPlayerId();

        // The game knows the player by the id in PlayerPrefs; with none, the server finds it by the device's id.
        string second = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(second);
        // Only the device id is carried over: no PlayerPrefs and no save file, so both must come
        // back from the server.
        File.Copy(Path.Combine(first, "device_id"), Path.Combine(second, "device_id"));
        TestGame.StartLoggedOut(second);
        CloudPlayerPrefs.Ptr().LoadFromCloud();
        Engine.Frame(5);

        Assert.Equal(id, PlayerPrefs.GetInt("player_id"));
        Assert.Equal(1234, CloudPlayerPrefs.Ptr().GetInt("icecreams", 0));
        Assert.True(File.Exists(Path.Combine(second, "CloudPlayerPrefs.save")));
    }

    [Fact]
    public void ServerSaveWithLowerProgressIsRefused()
    {
        string data = TestGame.StartLoggedOut();
        SaveAndPush(600);
        // Local progress rises to 3 (one from SaveAndPush, two here) and is saved without pushing,
        // so the server still holds progress 1, matching "Tried: 1 Current: 3".
        CloudPlayerPrefs.Ptr().SetInt("icecreams", 900);
        CloudPlayerPrefs.Ptr().IncreaseSaveProgress();
        CloudPlayerPrefs.Ptr().IncreaseSaveProgress();
        CloudPlayerPrefs.Ptr().Save(false);

        TestGame.StartLoggedOut(data);
        CloudPlayerPrefs.Ptr().LoadFromCloud();
        Engine.Frame(5);

        Assert.True(TestGame.Printed("Tried to load older save (progress). Tried: 1 Current: 3"));
        Assert.Equal(900, CloudPlayerPrefs.Ptr().GetInt("icecreams", 0));
    }

    [Fact]
    public void ServerSaveCutShortLeavesTheLocalSaveWhole()
    {
        string data = TestGame.StartLoggedOut();
        SaveAndPush(600);
        // The server's save with a higher progress (after the 16-byte magic), cut off inside its ints, after the key icecreams.
        string stored = Path.Combine(TestGame.ServerData, "saves", VelviTix.Ptr().GetPlayerId() + ".save");
        byte[] save = CLZF2.Decompress(File.ReadAllBytes(stored));
        // The 99 is written over the progress int right after the 16-byte magic, so the server
        // copy counts as newer. The cut keeps the bytes up to the end of the 9-byte name
        // "icecreams" and drops its value.
        BitConverter.GetBytes(99).CopyTo(save, 16);
        int cut = save.AsSpan().IndexOf(System.Text.Encoding.UTF8.GetBytes("icecreams")) + 9;
        File.WriteAllBytes(stored, CLZF2.Compress(save.AsSpan(0, cut).ToArray()));

        TestGame.StartLoggedOut(data);
        CloudPlayerPrefs.Ptr().LoadFromCloud();
        Engine.Frame(5);

        // The broken copy must not replace the 600 in memory or, as the second restart shows, on
        // disk.
        Assert.Equal(600, CloudPlayerPrefs.Ptr().GetInt("icecreams", 0));
        TestGame.StartLoggedOut(data);
        Assert.Equal(600, CloudPlayerPrefs.Ptr().GetInt("icecreams", 0));
    }

    [Fact]
    public void GiftFromLoginIsAppliedAndPushed()
    {
        string data = TestGame.StartLoggedOut();
        // Logging in first gives the player an id, which names the gift file.
        VelviTix.Ptr().Login();
        Engine.Frame(2);
        string gifts = Path.Combine(TestGame.ServerData, "gifts");
        Directory.CreateDirectory(gifts);
        File.WriteAllText(Path.Combine(gifts, VelviTix.Ptr().GetPlayerId() + ".json"), "{ \"ints\": { \"icecreams\": 250, \"UNLOCK_ALL\": 1 } }");

        TestGame.StartLoggedOut(data);
        CloudPlayerPrefs.Ptr().LoadFromCloud();
        Engine.Frame(5);

        Assert.True(TestGame.Printed("Gifts received"));
        // 750 against a gift of 250 shows the gift adds to the ice creams the player already had
        // rather than replacing them.
        Assert.Equal(750, CloudPlayerPrefs.Ptr().GetInt("icecreams", 0));
        Assert.True(LevelManager.IsFullGame());
        Assert.True(TestGame.Printed("personal saved to cloud: ok"));
    }

    [Fact]
    public void SharedConfigComesFromTheServerElseFromResources()
    {
        // A shared store kept on the server (made with the game's own format) wins over the resources.
        string data = TestGame.StartLoggedOut();
        // The shared store is saved locally with SHOW_EXIT_AD set to 0. It is then copied to the
        // server under the negated platform number, the name a shared store is fetched by.
        CloudPlayerPrefs.SharedPtr().SetInt("SHOW_EXIT_AD", 0);
        CloudPlayerPrefs.SharedPtr().Save(false);
        string stored = Path.Combine(TestGame.ServerData, "saves", -(int)Application.platform + ".save");
        Directory.CreateDirectory(Path.GetDirectoryName(stored));
        File.Copy(Path.Combine(data, "SharedCloudPlayerPrefs.save"), stored);
        try
        {
            TestGame.StartLoggedOut();
            // Until LoadFromCloud runs, the value from the resources, 1, is in effect.
            Assert.Equal(1, CloudPlayerPrefs.SharedPtr().GetInt("SHOW_EXIT_AD", 0));
            CloudPlayerPrefs.SharedPtr().LoadFromCloud();
            Engine.Frame(2);
            Assert.Equal(0, CloudPlayerPrefs.SharedPtr().GetInt("SHOW_EXIT_AD", 1));
            // The server copy was written from a full store, so the level price list comes through
            // as well.
            Assert.Equal(40, CloudPlayerPrefs.SharedPtr().GetIntList("levelPrices").Count);
        }
        finally
        {
            // Deleting the copy in finally keeps later tests from loading this shared store.
            File.Delete(stored);
        }

        // No server (a closed port): the resources' config stays.
        TestGame.StartLoggedOut();
        VelviTix.Ptr();
        VelviTix.baseURL = "http://127.0.0.1:1";
        try
        {
            CloudPlayerPrefs.SharedPtr().LoadFromCloud();
            Engine.Frame(2);
        }
        finally
        {
            // Restored in finally, so later tests do not keep using the closed port.
            VelviTix.baseURL = string.Empty;
        }
        Assert.True(TestGame.Printed("Loaded from resources: shared"));
        Assert.Equal(1, CloudPlayerPrefs.SharedPtr().GetInt("SHOW_EXIT_AD", 0));
        // These bonus costs come from the resources' config.
        Assert.Equal(new[] { 0, 3, 5, 8, 10, 12, 14 }, CloudPlayerPrefs.SharedPtr().GetIntList("bonusCost"));
    }
}
