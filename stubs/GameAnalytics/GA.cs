// Stand-in for GA (GameAnalytics SDK): records each event and prints it as "GA event <name> [value]".
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class GA
{
	/// <summary>Every event sent, as printed (tests read it).</summary>
	public static readonly List<string> Events = new List<string>();

	public static readonly GA_API API = new GA_API();

	internal static void Send(string line)
	{
		line = "GA event " + line;
		Events.Add(line);
		Engine.Write(line);
	}
}

public class GA_API
{
	public readonly GA_Design Design = new GA_Design();
	public readonly GA_Business Business = new GA_Business();
}

public class GA_Design
{
	public void NewEvent(string eventName) { GA.Send(eventName); }

	public void NewEvent(string eventName, float eventValue) { GA.Send(eventName + " " + eventValue.ToString(CultureInfo.InvariantCulture)); }
}

public class GA_Business
{
	/// <summary>A purchase of <paramref name="amount"/> (in cents) in <paramref name="currency"/>.</summary>
	public void NewEvent(string eventName, string currency, int amount) { GA.Send(eventName + " " + amount + " " + currency); }
}
