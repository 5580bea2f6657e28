using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// Ads (AdsManager): the Startup scene's manager sets up Chartboost and asks for an
	/// interstitial; the screens ask it for the banner, which shows only while ads are on.
	public class AdsTests : World
	{
		/// The store's original-version check, which native code sends to PersistentData.
		private static void CheckOriginalAppVersion(string version)
		{
			GameObject.Find("PersistentData").SendMessage("CheckOriginalAppVersion", version);
		}

		[Fact]
		public void WithAdsOnTheBannerShowsUntilTheRejuvDialogOpens()
		{
			apoStartGame();
			Assert.Contains(Chartboost.requestLog, r => r.StartsWith("init "));
			Assert.Contains(AdMob.requestLog, r => r.StartsWith("requestInterstital "));
			// No original version: the app was bought after ads came in.
			CheckOriginalAppVersion("");

			// A run starts, as MainMenuScreen.StartGame asks.
			AdsManager.displayBanner();
			Assert.True(AdMob.isBannerShowing);

			RejuvDialog.fOpen(delegate(bool t_bRejuvenated) { });
			Assert.False(AdMob.isBannerShowing);
		}

		[Fact]
		public void WithAdsRemovedNoBannerShows()
		{
			apoStartGame();
			// Bought before 1.0.6, when the game had no ads.
			CheckOriginalAppVersion("1.0.5");

			AdsManager.displayBanner();

			Assert.False(AdMob.isBannerShowing);
			Assert.DoesNotContain(AdMob.requestLog, r => r.StartsWith("createBanner "));
		}
	}
}
