// Stand-in for UnityEngine.Advertisements (Unity Ads): not supported on this platform; never initialised or ready, and a shown ad answers Failed.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isSupported { get { return false; } }

		public static bool isInitialized { get { return false; } }

		public static bool IsReady(string placementId = null) { return false; }

		public static void Initialize(string appId, bool testMode = false) { }

		public static void Show(string zoneId = null, ShowOptions options = null)
		{
			if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Failed);
		}
	}
}
