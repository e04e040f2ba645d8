// Stand-in for GooglePlayGames.BasicApi.DataSource (Google Play Games plugin): where a request may read from.
namespace GooglePlayGames.BasicApi
{
	public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }
}
