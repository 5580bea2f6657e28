using System.Collections.Generic;

/// <summary>
/// The game's analytics events, handed on to Flurry.
/// </summary>
public static class ELREBEX_Analytics
{
	public static void track(string szEvent)
	{
		FlurryAgent.Instance.logEvent(szEvent);
	}

	/// <summary>
	/// param holds key, value, key, value...; an odd last entry has no value and is left out.
	/// </summary>
	public static void track(string szEvent, string[] param)
	{
		Dictionary<string, string> dictParams = new Dictionary<string, string>();
		for (int i = 0; i + 1 < param.Length; i += 2)
		{
			dictParams[param[i]] = param[i + 1];
		}
		FlurryAgent.Instance.logEvent(szEvent, dictParams);
	}

	/// <summary>
	/// Starts a timed event; Flurry times it until the event is ended.
	/// </summary>
	public static void startTimedTrack(string szEvent)
	{
		FlurryAgent.Instance.logEvent(szEvent, true);
	}
}
