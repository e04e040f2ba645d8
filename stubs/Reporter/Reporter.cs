// Stand-in for Reporter (Unity logs viewer of debug builds): keeps the log lines and draws the newest of them in OnGUIDraw.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
	/// <summary>How many of the newest lines the window shows.</summary>
	private const int ShownLines = 10;

	private readonly List<string> logs = new List<string>();

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
		Application.logMessageReceived += CaptureLog;
	}

	private void OnDestroy()
	{
		Application.logMessageReceived -= CaptureLog;
	}

	private void CaptureLog(string condition, string stackTrace, LogType type)
	{
		logs.Add(condition);
	}

	public void OnGUIDraw()
	{
		for (int i = Mathf.Max(0, logs.Count - ShownLines); i < logs.Count; i++)
			GUILayout.Label(logs[i]);
	}
}
