/*
 * Each test starts the local test server, begins logged out and drives the VelviTix singleton from
 * VelviTix.Ptr(). Results come back through callbacks, so a test waits two Engine frames after
 * each request before reading what the callback stored. One test checks a posted score in filtered
 * highscore lists, and the other reads a cross-promotion campaign from a JSON file in the server
 * data folder.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Highscores and cross-promotion through the VelviTix calls.</summary>
public class HighscoreTests
{
    [Fact]
    public void PostedScoreShowsInTheHighscoreList()
    {
        TestGame.StartServer();
        TestGame.StartLoggedOut();
        // Set before login; the listed score must report this same country code, 246.
        PlayerPrefs.SetInt("country_id", 246);
        VelviTix server = VelviTix.Ptr();
        server.Login();
        Engine.Frame(2);
        server.PostScore(7, 4321);
        Engine.Frame(2);
        List<VelviTix.HighScoreValue> scores = null;
        // The first argument, 7, matches the board the score was posted to; the callback
        // overwrites scores with the returned list.
        server.HighscoresList(7, 0, 10, 0, VelviTix.HighscoreType.TODAY, list => scores = list);
        Engine.Frame(2);

        Assert.Contains(scores, s => s.score == 4321 && s.name == "Player " + server.GetPlayerId() && s.rank > 0 && s.countryCode == 246);

        // Another country's list leaves the player's score out.
        server.HighscoresList(7, 0, 10, 1, VelviTix.HighscoreType.TODAY, list => scores = list);
        Engine.Frame(2);
        Assert.DoesNotContain(scores, s => s.score == 4321);
    }

    [Fact]
    public void CrossPromotionIsRequestedShownAndClicked()
    {
        TestGame.StartServer();
        TestGame.StartLoggedOut();
        string promo = Path.Combine(TestGame.ServerData, "crosspromo");
        Directory.CreateDirectory(promo);
        // A single campaign whose width and height, 256 by 128, match the size RequestAd asks for.
        File.WriteAllText(Path.Combine(promo, "campaigns.json"), "[ { \"campaign\": 3, \"image\": 1, \"w\": 256, \"h\": 128, \"url\": \"https://games.example/other\" } ]");

        VelviTix.CrossPromoImage ad = null;
        Texture2D picture = null;
        VelviTix.Ptr().RequestAd(256, 128, found => ad = found);
        Engine.Frame(2);
        // RequestAd must have filled ad within two frames, or this call fails on null.
        ad.LoadImage(texture => picture = texture);
        Engine.Frame(2);
        ad.OnClick();
        Engine.Frame(2);

        Assert.Equal(new[] { 256, 128 }, new[] { picture.width, picture.height });
        Assert.True(TestGame.Printed("OpenURL https://games.example/other"));
        // Clicks are appended to clicks.txt as tab-separated fields ending with the campaign (3)
        // and the image (1).
        Assert.Contains("\t3\t1", File.ReadAllText(Path.Combine(promo, "clicks.txt")));
    }
}
