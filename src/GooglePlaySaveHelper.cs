/*
 * Wraps the Play Games saved-game API. LoadGame and SaveGame both first open the named save with
 * automatic conflict resolution. They then read its bytes, or commit new bytes with updated play
 * time and description, and report the result through the caller's callback.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

public static class GooglePlaySaveHelper
{
    /// <summary>
    /// Realtime mark of the last successful open for saving. It starts at 0, so the first save adds
    /// all the time since startup to the stored play time; later saves add only the time since the
    /// previous one.
    /// </summary>
    static float lastGameTime = 0;

    public static void LoadGame(string filename, Action<SavedGameRequestStatus, byte[]> callback)
    {
        OpenSavedGame(filename, (status, game) =>
        {
            if (status == SavedGameRequestStatus.Success)
            {
                PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, (s, data) => { callback(s, data); });
            }
            else
            {
                callback(status, null);
            }
        });
    }

    public static void SaveGame(string filename, byte[] data, Action<SavedGameRequestStatus> callback)
    {
        OpenSavedGame(filename, (status, game) =>
        {
            if (status == SavedGameRequestStatus.Success)
            {
                var totalTimePlayed = game.TotalTimePlayed;
                totalTimePlayed += TimeSpan.FromSeconds(Time.realtimeSinceStartup - lastGameTime);
                lastGameTime = Time.realtimeSinceStartup;

                SaveGameData(game, data, totalTimePlayed, (s, metadata) => { callback(s); });
            }
            else
            {
                // Any open failure is reported as InternalError rather than the status received,
                // unlike LoadGame.
                callback(SavedGameRequestStatus.InternalError);
            }
        });
    }

    static void SaveGameData(ISavedGameMetadata game, byte[] savedData, TimeSpan totalPlaytime, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
    {
        var builder = new SavedGameMetadataUpdate.Builder();

        // custom description.
        builder = builder
            .WithUpdatedPlayedTime(totalPlaytime)
            .WithUpdatedDescription("Saved game at " + DateTime.Now);

        var updatedMetadata = builder.Build();

        PlayGamesPlatform.Instance.SavedGame.CommitUpdate(game, updatedMetadata, savedData, callback);
    }


    static void OpenSavedGame(string filename, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
    {
        // Reads from cache or network; when copies conflict, the one with the longest play time is
        // kept.
        PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(
            filename, 
            GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, 
            ConflictResolutionStrategy.UseLongestPlaytime, 
            callback);
    }
}
