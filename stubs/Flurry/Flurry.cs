// Stand-in for the static Flurry wrapper (Flurry analytics): the one setting the game makes is
// kept and logged. The events themselves go through FlurryAgent.
using UnityEngine;

public static class Flurry
{
	public static bool debugLogEnabled { get; private set; }

	public static void setDebugLogEnabled(bool enabled)
	{
		debugLogEnabled = enabled;
		Debug.Log("Flurry.setDebugLogEnabled(" + enabled + ") (stand-in)");
	}
}
