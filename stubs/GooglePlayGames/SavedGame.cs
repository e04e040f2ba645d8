// Stand-in for GooglePlayGames.BasicApi.SavedGame (Google Play Games plugin): saved-game types; with no player signed in every call answers AuthenticationError.
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }

	public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged }

	public interface ISavedGameMetadata
	{
		TimeSpan TotalTimePlayed { get; }
	}

	/// <summary>Changes to a save's metadata; nothing reads them here, as no save is ever committed.</summary>
	public struct SavedGameMetadataUpdate
	{
		public struct Builder
		{
			public Builder WithUpdatedDescription(string description) { return this; }

			public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime) { return this; }

			public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate(); }
		}
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
	}

	/// <summary>The saved-game client of a player who is not signed in.</summary>
	internal class SignedOutSavedGameClient : ISavedGameClient
	{
		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			callback(SavedGameRequestStatus.AuthenticationError, null);
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			completedCallback(SavedGameRequestStatus.AuthenticationError, null);
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			callback(SavedGameRequestStatus.AuthenticationError, null);
		}
	}
}
