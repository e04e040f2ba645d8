// Stand-in for GooglePlayGames.PlayGamesPlatform (Google Play Games plugin): never signed in; its saved games answer failure.
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static readonly PlayGamesPlatform instance = new PlayGamesPlatform();
		private readonly ISavedGameClient savedGame = new SignedOutSavedGameClient();

		public static PlayGamesPlatform Instance { get { return instance; } }

		public ISavedGameClient SavedGame { get { return savedGame; } }
	}
}
