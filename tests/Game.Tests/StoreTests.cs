using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// Coin packs bought through BatsStoreKitEventListener, as the bank rows of GeneralStore buy them.
	public class StoreTests : World
	{
		private const string SmallCoinPack = "com.welnono.levamp.iap01";

		public StoreTests()
		{
			// The Startup scene's store listener, its content pack icons filled in before Awake as
			// the inspector would (one per pack).
			GameObject go = new GameObject("BatsStoreKitEventListener");
			go.SetActive(false);
			BatsStoreKitEventListener listener = go.AddComponent<BatsStoreKitEventListener>();
			listener.ContentPackIcons = new UISprite[8];
			for (int i = 0; i < listener.ContentPackIcons.Length; ++i)
			{
				listener.ContentPackIcons[i] = new GameObject("PackIcon" + i).AddComponent<UISprite>();
			}
			go.SetActive(true);

			// The store is listed once billing has answered and the product list has come back.
			Assert.True(FrameLoop.RunUntil(() => BatsStoreKitEventListener.Products.Count > 0, 10));
		}

		/// Buys the pack and runs frames until the listener calls back; says what it answered.
		private static bool? bBuy(string sku)
		{
			bool? result = null;
			BatsStoreKitEventListener.vPurchaseItem(sku, delegate(bool t_fSuccess) { result = t_fSuccess; });
			Assert.True(FrameLoop.RunUntil(() => result.HasValue, 10));
			// A few frames more, so that a grant answered twice has landed too.
			FrameLoop.Run(5);
			return result;
		}

		[Fact]
		public void UnpaidPurchaseFailsAndGrantsNothing()
		{
			int nCoins = PersistentData.nCoins;

			Assert.False(bBuy(SmallCoinPack));

			Assert.Equal(nCoins, PersistentData.nCoins);
		}

		[Fact]
		public void PaidPurchaseGrantsItsCoinsOnce()
		{
			int nCoins = PersistentData.nCoins;
			GoogleIAB.vTestMakeNextPurchaseSucceed();

			Assert.True(bBuy(SmallCoinPack));

			// The listener's table gives the small pack 5000 coins.
			Assert.Equal(nCoins + 5000, PersistentData.nCoins);
		}
	}
}
