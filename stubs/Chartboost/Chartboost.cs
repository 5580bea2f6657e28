// Stand-in for the Chartboost plug-in's Chartboost: a plain stand-in that keeps and logs what it is
// asked (init, interstitial cached or shown). No ad network is reached, so nothing is ever cached:
// hasCachedInterstitial stays false and the events are never raised.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Chartboost
{
#pragma warning disable 67 // declared for the game's listeners; nothing is ever cached here
	public static event Action<string> didCacheInterstitialEvent;
	public static event Action<string> didFailToCacheInterstitialEvent;
	public static event Action<string, string> didFinishInterstitialEvent;
#pragma warning restore 67

	private static readonly List<string> s_lstRequests = new List<string>();

	/// What the game asked, in order (read-only), e.g. "cacheInterstitial None".
	public static IList<string> requestLog { get { return s_lstRequests.AsReadOnly(); } }

	public static void init(string androidAppID, string androidAppSignature, string iosAppID, string iosAppSignature, bool shouldAutoCacheInterstitials)
	{
		vKeep("init (android " + androidAppID + ", ios " + iosAppID + ", auto cache " + shouldAutoCacheInterstitials + ")");
	}

	public static void cacheInterstitial(string location)
	{
		vKeep("cacheInterstitial " + location);
	}

	public static bool hasCachedInterstitial(string location)
	{
		return false;
	}

	public static void showInterstitial(string location)
	{
		vKeep("showInterstitial " + location + " (none is cached)");
	}

	/// For tests only: nothing asked yet.
	public static void vTestReset()
	{
		s_lstRequests.Clear();
	}

	internal static void vKeep(string strRequest)
	{
		s_lstRequests.Add(strRequest);
		Debug.Log("Chartboost (stand-in): " + strRequest);
	}
}
