using UnityEngine;
using Xunit;

/// <summary>J40: RemoteDisable (a switch in the shared config) and InternetConnectionChecker.</summary>
public class RemoteSwitchTests
{
    private static GameObject Switched(string key)
    {
        GameObject go = new GameObject(key);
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
        Assert.False(missing);
    }

    [Fact]
    public void InternetConnectionCheckerReportsWhetherTheWebAnswers()
    {
        TestGame.Start();
        WWW probe = new WWW("http://www.google.com");
        bool online = string.IsNullOrEmpty(probe.error) && probe.text.Length > 0;

        InternetConnectionChecker checker = new GameObject("Checker").AddComponent<InternetConnectionChecker>();
        bool? answer = null;
        checker.TestConnection(hasInternet => answer = hasInternet);
        Engine.Frame(2);

        Assert.Same(checker, InternetConnectionChecker.Shared);
        Assert.Equal(online, answer);
        Assert.Equal(online, checker.HasInternet);
    }
}
