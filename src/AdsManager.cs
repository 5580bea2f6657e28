/*
 * Shows interstitial and banner ads through AdMob and Chartboost, and prefers AdMob. Start
 * initialises Chartboost and then pre-loads an interstitial from each network. After that, the
 * static display methods can be called from anywhere, and they do nothing once
 * PersistentData.bHasRemovedAds is set. Handlers registered while the component is enabled keep
 * the caches filled, and banners pick a size from the screen's physical diagonal.
 */
using UnityEngine;

public class AdsManager : MonoBehaviour
{	
	private string m_chartBoostAndroidAppID 		= "YOUR_CHARTBOOST_ANDROID_APP_ID";
	private string m_chartBoostAndroidAppSignatureID 	= "YOUR_CHARTBOOST_ANDROID_APP_SIGNATURE";
		
	private string m_chartBoostIOSAppID 			= "YOUR_CHARTBOOST_IOS_APP_ID";
	private string m_chartBoostIOSAppSignatureID 		= "YOUR_CHARTBOOST_IOS_APP_SIGNATURE";
			
	private static string m_adMobAndroidPublisherID 		= "YOUR_ADMOB_ANDROID_BANNER_ID";
	private static string m_adMobIOSPublisherID 			= "YOUR_ADMOB_IOS_BANNER_ID";
		
	private static string m_adMobAndroidInterstitialID 		= "YOUR_ADMOB_ANDROID_INTERSTITIAL_ID";
	private static string m_adMobIOSInterstitialID 		= "YOUR_ADMOB_IOS_INTERSTITIAL_ID";
		
    private static AndroidJavaObject mConfig = null;
    private static AndroidJavaObject mWindowManager = null;  
	
	/// <summary>
	/// Handlers are added here and removed in OnDisable in matching pairs. This stops the static
	/// events from calling a disabled manager, and re-enabling adds no second copy of each handler.
	/// </summary>
	private void OnEnable()
	{
		Chartboost.didCacheInterstitialEvent  += didCacheInterstitialEvent;
		Chartboost.didFailToCacheInterstitialEvent  += didFailToCacheInterstitialEvent;
		Chartboost.didFinishInterstitialEvent	+= didFinishInterstitialEvent;
			
		AdMob.receivedAdEvent		+= receivedAdEvent;
		AdMob.failedToReceiveAdEvent	+= failedToReceiveAdEvent;	
			
		AdMob.interstitialReceivedAdEvent 		+= interstitialReceivedAdEvent;
		AdMob.interstitialFailedToReceiveAdEvent	+= interstitialFailedToReceiveAdEvent;		
	}
	
	private void OnDisable()
	{
		Chartboost.didCacheInterstitialEvent  -= didCacheInterstitialEvent;
		Chartboost.didFailToCacheInterstitialEvent  -= didFailToCacheInterstitialEvent;
		Chartboost.didFinishInterstitialEvent	-= didFinishInterstitialEvent;
			
		AdMob.receivedAdEvent		-= receivedAdEvent;
		AdMob.failedToReceiveAdEvent	-= failedToReceiveAdEvent;	
       
		AdMob.interstitialReceivedAdEvent -= interstitialReceivedAdEvent;
		AdMob.interstitialFailedToReceiveAdEvent -= interstitialFailedToReceiveAdEvent;	
	}
		
	// Use this for initialization
	void Start ()
	{	
		// Chartboost must be initialised before requestInterstitial checks its cache.
		initAdManagers ();
		requestInterstitial ();
	}	
	
	/// <summary>
	/// Requests only what is not already loaded. Chartboost uses the "None" location, which is the
	/// same one displayInterstitial shows.
	/// </summary>
	static public void requestInterstitial()
	{		
		
		if (!AdMob.isInterstitalReady())
		{
    		  AdMob.requestInterstital (m_adMobAndroidInterstitialID, m_adMobIOSInterstitialID);	
		}
		
		if (!Chartboost.hasCachedInterstitial("None"))
		{
			Chartboost.cacheInterstitial ("None");
		}
		
	}
		
	void initAdManagers()
	{
		Chartboost.init(m_chartBoostAndroidAppID,  // add your ChartBoost App Id for Android
				m_chartBoostAndroidAppSignatureID, // add your ChartBoost App Signature for Android
				m_chartBoostIOSAppID,  // add your ChartBoost App Id for iOS
			    m_chartBoostIOSAppSignatureID,  // add your ChartBoost App Signature for iOS
				true);	// this last param is auto cache interstitials
		
		ChartboostAndroid.setImpressionsUseActivities (true);
 
	}
	

    static public void displayInterstitial()
    {
        if (PersistentData.bHasRemovedAds)
        {
            return;
        }

        // If neither network has an interstitial loaded, the call does nothing.
        if (AdMob.isInterstitalReady())
        {
            AdMob.displayInterstital();
        }
        else if (Chartboost.hasCachedInterstitial("None"))
        {
            Chartboost.showInterstitial("None");
        }
    }
	
	
	static public void displayBanner()
	{	
        if (PersistentData.bHasRemovedAds)
        {
            return;
        }

		if (DeviceIsTablet())
		{
			// createBanner takes the iOS ID first, which is the reverse of requestInterstital's
			// argument order.
			AdMob.createBanner (m_adMobIOSPublisherID, m_adMobAndroidPublisherID, AdMobBanner.iPadBanner, AdMobLocation.BottomCenter);
		}
		else
		{
			AdMob.createBanner (m_adMobIOSPublisherID, m_adMobAndroidPublisherID, AdMobBanner.SmartBanner, AdMobLocation.BottomCenter);			
		}
	}
	
	static public void destroyBanner()
	{		
		AdMob.destroyBanner();
	}
	
	private void didCacheInterstitialEvent( string location )
	{
	}
	

	private void didFailToCacheInterstitialEvent( string location )
	{
	}

		
	private void didFinishInterstitialEvent( string location, string reason )
	{
		// Re-caching after each shown interstitial keeps one ready for the next
		// displayInterstitial call.
		Chartboost.cacheInterstitial("None");		
	}
	
	
	private void receivedAdEvent()
	{
	}
	
	
	private void failedToReceiveAdEvent( string error )
	{
	}
		
	private void interstitialReceivedAdEvent()
	{
	}

		
	private void interstitialFailedToReceiveAdEvent( string error )
	{
        AdMob.requestInterstital(m_adMobAndroidInterstitialID, m_adMobIOSInterstitialID);
	}
	
	/// <summary>
	/// Measures the physical screen diagonal in inches, using pixels divided by dots per inch, and
	/// counts 6 inches or more as a tablet. Example: 1536 x 2048 at 264 dpi gives 5.82 x 7.76
	/// inches, a 9.7 inch diagonal, so the iPad banner is used. 750 x 1334 at 326 dpi gives about
	/// 4.7 inches, so the smart banner is used.
	/// </summary>
	static private bool DeviceIsTablet()
	{
		float deviceResolutionX = Screen.width/Screen.dpi;
		float deviceResolutionY = Screen.height/Screen.dpi;
		
		double resolutionDiagonal = Mathf.Sqrt (Mathf.Pow (deviceResolutionX, 2) + Mathf.Pow (deviceResolutionY, 2));
		
		if (resolutionDiagonal >= 6.0)
		{
			return true;
		}
		else
		{
			return false;
		}
		
	}
}
