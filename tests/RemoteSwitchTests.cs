/*
 * Checks two components that depend on remote state: a RemoteDisable object, which is kept or
 * removed according to an int in the shared config, and the internet checker, which reports its
 * answer through a callback and on its shared instance.
 */
using UnityEngine;
using Xunit;

/// <summary>RemoteDisable (a switch in the shared config) and InternetConnectionChecker.</summary>
public class RemoteSwitchTests
{
    private static GameObject Switched(string key)
    {
        GameObject go = new GameObject(key);
        // The key is set while the object is inactive, so the component's Unity start-up callbacks
        // see it when the object is activated.
        go.SetActive(false);
        go.AddComponent<RemoteDisable>().IntKey = key;
        go.SetActive(true);
        return go;
    }

    [Fact]
    public void RemoteDisableKeepsItsObjectOnlyWhenTheSharedValueIsPositive()
    {
        TestGame.Start();
        CloudPlayerPrefs.SharedPtr().SetInt("SHOW_PROMO", 1);
        CloudPlayerPrefs.SharedPtr().SetInt("SHOW_OFFER", 0);
        GameObject on = Switched("SHOW_PROMO"), off = Switched("SHOW_OFFER"), missing = Switched("SHOW_NOTHING");
        Engine.Frame();

        Assert.True(on);
        Assert.False(off);
        // Both 0 and a missing key remove the object; only a positive value keeps it.
        Assert.False(missing);
    }

    [Fact]
    public void InternetConnectionCheckerReportsTheConnection()
    {
        TestGame.StartServer();
        TestGame.Start();
        InternetConnectionChecker checker = new GameObject("Checker").AddComponent<InternetConnectionChecker>();
        bool? answer = null;
        checker.TestConnection(hasInternet => answer = hasInternet);
        // Two frames give the connection check time to call back.
        Engine.Frame(2);

        Assert.Same(checker, InternetConnectionChecker.Shared);
        Assert.True(answer);
        Assert.True(checker.HasInternet);
    }
}
