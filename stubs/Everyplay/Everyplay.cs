// Stand-in for Everyplay (gameplay video recording and sharing): not supported on this platform, so it never records and shows nothing.
public static class Everyplay
{
	public static bool IsSupported() { return false; }

	public static bool IsRecordingSupported() { return false; }

	public static bool IsRecording() { return false; }

	public static bool IsPaused() { return false; }

	public static void StartRecording() { }

	public static void StopRecording() { }

	public static void PauseRecording() { }

	public static void ResumeRecording() { }

	public static void SetMetadata(string key, object val) { }

	public static void ShowSharingModal() { }

	public static void Show() { }
}
