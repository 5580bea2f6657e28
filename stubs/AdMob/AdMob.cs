// Stand-in for the AdMob plug-in's AdMob: a plain stand-in that keeps and logs what it is asked
// (banner created or destroyed, interstitial requested or shown). No ad network is reached, so no
// ad is ever received: isInterstitalReady stays false, and the ad events are never raised (the
// game would answer a "failed to receive" at once with a new request, frame after frame).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdMob
{
#pragma warning disable 67 // declared for the game's listeners; no ad is ever received here
	public static event Action receivedAdEvent;
	public static event Action<string> failedToReceiveAdEvent;
	public static event Action interstitialReceivedAdEvent;
	public static event Action<string> interstitialFailedToReceiveAdEvent;
#pragma warning restore 67

	private static readonly List<string> s_lstRequests = new List<string>();

	/// What the game asked, in order (read-only), e.g. "createBanner SmartBanner BottomCenter".
	public static IList<string> requestLog { get { return s_lstRequests.AsReadOnly(); } }

	/// Whether a banner was created and not destroyed since.
	public static bool isBannerShowing { get; private set; }

	public static void createBanner(string iosBannerID, string androidBannerID, AdMobBanner bannerType, AdMobLocation location)
	{
		isBannerShowing = true;
		vKeep("createBanner " + bannerType + " " + location + " (android " + androidBannerID + ", ios " + iosBannerID + ")");
	}

	public static void destroyBanner()
	{
		isBannerShowing = false;
		vKeep("destroyBanner");
	}

	public static void requestInterstital(string androidInterstitialID, string iosInterstitialID)
	{
		vKeep("requestInterstital (android " + androidInterstitialID + ", ios " + iosInterstitialID + ")");
	}

	public static bool isInterstitalReady()
	{
		return false;
	}

	public static void displayInterstital()
	{
		vKeep("displayInterstital (none is ready)");
	}

	/// For tests only: nothing asked yet.
	public static void vTestReset()
	{
		s_lstRequests.Clear();
		isBannerShowing = false;
	}

	private static void vKeep(string strRequest)
	{
		s_lstRequests.Add(strRequest);
		Debug.Log("AdMob (stand-in): " + strRequest);
	}
}
