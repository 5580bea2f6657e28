using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The crypt (LeCryptMenuScreen, LeCryptCounter) and its store (GeneralStore with its
	/// StoreListItem rows): clothes, charms and upgrades bought with coins, and the bank's rows,
	/// bought through BatsStoreKitEventListener.
	public class GeneralStoreTests : World
	{
		private const string SmallCoinPack = "com.welnono.levamp.iap01";
		private const string CopperToSilverUpgrade = "com.welnono.levamp.iap06";
		private const string BluePack = "com.welnono.levamp.iap08";
		private const string HatPack = "com.welnono.levamp.iap10";
		private const string SamplerPack = "com.welnono.levamp.iap15";

		/// The next start loads the save.
		private void Restart()
		{
			vRestart();
			apoStartGame();
		}

		/// The store's scene as its load brings it: the store, its table and the row template, whose
		/// checkbox selects the row and whose buy and equip buttons send PurchaseItem and EquipItem
		/// to the store. The icons are art: the lists hold none.
		private static GeneralStore LoadStoreScene(string sceneName = "GeneralStore")
		{
			GameObject root = SceneRoot(sceneName);
			GeneralStore store = Add<GeneralStore>("GeneralStore", root);
			store.m_itemTable = Add<UITable>("Table", store.gameObject);
			store.m_HatIcons = new UISprite[(int)EHatType._Size];
			store.m_ClothesColorIcons = new UISprite[(int)EClothesColor._Size];
			store.m_SkinColorIcons = new UISprite[(int)ESkinColor._Size];
			store.m_CharmCurseIcons = new UISprite[(int)ECharmCurse.Count];

			StoreListItem row = Add<StoreListItem>("ListItem", store.m_itemTable.gameObject);
			row.gameObject.AddComponent<UICheckbox>().startsChecked = false;
			row.m_price = Add<UILabel>("Price", row.gameObject);
			row.m_description = Add<UILabel>("Description", row.gameObject);
			row.m_charmLabel = Add<UILabel>("Have", row.gameObject);
			row.m_warningLabel = Add<UILabel>("Warning", row.gameObject);
			row.m_buyButton = Button("BuyButton", row.gameObject, null, "PurchaseItem").AddComponent<UIButton>();
			row.m_buyLabel = Add<UILabel>("Label", row.m_buyButton.gameObject);
			row.m_buyLabel.gameObject.AddComponent<UILocalize>();
			row.m_buyCoinIcon = Add<UISprite>("CoinIcon", row.m_buyButton.gameObject);
			row.m_equipButton = Button("EquipButton", row.gameObject, null, "EquipItem").AddComponent<UIButton>();
			store.m_ListItemPrefab = row.gameObject;
			store.m_CoinsButton = Add<BoxCollider>("CoinsButton", store.gameObject).gameObject;

			root.SetActive(true);
			FrameLoop.Step();
			return store;
		}

		/// The crypt's scene as its load brings it: the screen with its "new" labels.
		private static LeCryptMenuScreen LoadCryptScene()
		{
			GameObject root = SceneRoot("LeCryptMenuScreen");
			LeCryptMenuScreen crypt = Add<LeCryptMenuScreen>("LeCryptMenuScreen", root);
			crypt.m_NewClothesLabel = Add<UILabel>("NewClothesLabel", crypt.gameObject);
			crypt.m_NewCharmsLabel = Add<UILabel>("NewCharmsLabel", crypt.gameObject);
			root.SetActive(true);
			FrameLoop.Step();
			return crypt;
		}

		/// The first scene with the upgrades its UpgradeManager holds in the inspector.
		private void StartGameWithUpgrades(params Upgrade[] upgrades)
		{
			apoStartGame(delegate(Transform persistent)
			{
				Manager<UpgradeManager>(persistent).m_Upgrades = upgrades;
			});
		}

		/// The store listener of World's start has listed the products.
		private static void WaitForProducts()
		{
			Assert.True(FrameLoop.RunUntil(() => BatsStoreKitEventListener.Products.Count > 0, 10));
		}

		private static StoreListItem[] Rows(GeneralStore store)
		{
			return store.m_itemTable.GetComponentsInChildren<StoreListItem>();
		}

		/// A row is named after its place in the list, from 10 on; a bank row after its SKU.
		private static StoreListItem Row(GeneralStore store, int index)
		{
			return store.m_itemTable.transform.Find((index + 10).ToString()).GetComponent<StoreListItem>();
		}

		private static StoreListItem BankRow(GeneralStore store, string sku)
		{
			return store.m_itemTable.transform.Find(sku).GetComponent<StoreListItem>();
		}

		/// The player taps the row: its checkbox selects it, and the buy button shows on it.
		private static void Select(StoreListItem row)
		{
			Click(row.gameObject);
			FrameLoop.Step();
			Assert.True(row.m_buyButton.gameObject.activeSelf);
		}

		private static void Buy(StoreListItem row)
		{
			Select(row);
			Click(row.m_buyButton.gameObject);
		}

		[Fact]
		public void CryptButtonOpensTheStoreOnItsSection()
		{
			apoStartGame();
			LeCryptMenuScreen crypt = LoadCryptScene();
			Assert.True(crypt.m_NewClothesLabel.gameObject.activeSelf);

			crypt.SendMessage("ClothingButtonPressed");

			Assert.Equal(GeneralStore.eStoreType.Clothes, LeCryptMenuScreen.selectedStore);
			Assert.True(SceneManager.isSceneLoading("GeneralStore"));
			Assert.False(crypt.gameObject.activeInHierarchy);

			// The store opens on the clothes: the hats, the clothes colours, the skins but Black.
			GeneralStore store = LoadStoreScene();
			Assert.Equal(10 + 20 + 19, Rows(store).Length);
			Assert.True(store.m_CoinsButton.GetComponent<Collider>().enabled);

			// Back in the crypt (the main menu loads it again), the clothes are no longer new.
			SceneManager.LoadScene("LeCryptMenuScreen");
			Assert.True(crypt.gameObject.activeInHierarchy);
			Assert.False(crypt.m_NewClothesLabel.gameObject.activeSelf);
			Assert.True(crypt.m_NewCharmsLabel.gameObject.activeSelf);
		}

		[Fact]
		public void CounterShowsHowManyItemsTheCoinsCanBuy()
		{
			apoStartGame();
			PersistentData.vAdjustCoins(800);
			CharmCurseManager.vIncrementItem(ECharmCurse.Truffle, 99);

			// The main menu's counter, here for the charms.
			GameObject go = new GameObject("LeCryptCounter");
			go.SetActive(false);
			LeCryptCounter counter = go.AddComponent<LeCryptCounter>();
			counter.m_mode = LeCryptCounter.eLeCryptCounterMode.CharmCurse;
			counter.m_label = Add<UILabel>("Label", go);
			go.SetActive(true);

			// 800 coins buy any of the four items at 725, but Truffle is at its most.
			Assert.Equal("3", counter.m_label.text);
			Assert.True(go.activeSelf);

			// With nothing to buy, the counter hides.
			PersistentData.vAdjustCoins(-800);
			counter.UpdateCounter();
			Assert.False(go.activeSelf);

			// For the clothes, 400 coins buy a clothes colour and four skins; the Black skin, which
			// the store does not list, is not counted.
			PersistentData.vAdjustCoins(400);
			counter.m_mode = LeCryptCounter.eLeCryptCounterMode.Clothing;
			counter.UpdateCounter();
			Assert.Equal("5", counter.m_label.text);
		}

		[Fact]
		public void HatBoughtWithCoinsIsStillOwnedAfterARestart()
		{
			apoStartGame();
			PersistentData.vAdjustCoins(5000);
			LeCryptMenuScreen.selectedStore = GeneralStore.eStoreType.Clothes;
			GeneralStore store = LoadStoreScene();
			StoreListItem beret = Row(store, (int)EHatType.Beret);

			Buy(beret);

			Assert.Equal(5000 - 1125, PersistentData.nCoins);
			Assert.True(ClothingManager.fIsUnlocked(EHatType.Beret));
			FrameLoop.Step();
			Assert.Equal("StorePurchased", beret.m_price.text);
			Assert.True(beret.m_equipButton.gameObject.activeSelf);

			Restart();
			Assert.Equal(5000 - 1125, PersistentData.nCoins);
			Assert.True(ClothingManager.fIsUnlocked(EHatType.Beret));
			Assert.False(ClothingManager.fIsUnlocked(EHatType.Chef));
		}

		[Fact]
		public void RowTooDearSaysGetAndSendsThePlayerToTheBank()
		{
			apoStartGame();
			PersistentData.vAdjustCoins(1000);
			LeCryptMenuScreen.selectedStore = GeneralStore.eStoreType.Clothes;
			GeneralStore store = LoadStoreScene();
			StoreListItem beret = Row(store, (int)EHatType.Beret);
			Select(beret);
			Assert.Equal("StoreGet", beret.m_buyLabel.text);

			Click(beret.m_buyButton.gameObject);

			Assert.Equal(1000, PersistentData.nCoins);
			Assert.False(ClothingManager.fIsUnlocked(EHatType.Beret));
			// Once the screen is black, the store is loaded again as the bank.
			Assert.True(FrameLoop.RunUntil(() => SceneManager.isSceneLoading("GeneralStoreWithClipping"), 120));
			Assert.False(SceneManager.isSceneLoaded("GeneralStore"));
			Assert.Equal(GeneralStore.eStoreType.Bank, LeCryptMenuScreen.selectedStore);
		}

		[Fact]
		public void FivePackChargesItsOwnPriceAndAddsFive()
		{
			apoStartGame();
			PersistentData.vAdjustCoins(5000);
			LeCryptMenuScreen.selectedStore = GeneralStore.eStoreType.Charms;
			GeneralStore store = LoadStoreScene();
			StoreListItem single = Row(store, (int)ECharmCurse.Truffle);
			StoreListItem fivePack = Row(store, 7 + (int)ECharmCurse.Truffle);

			Buy(fivePack);

			Assert.Equal(5000 - 3400, PersistentData.nCoins);
			Assert.Equal(5, CharmCurseManager.nGetCount(ECharmCurse.Truffle));
			Assert.Equal(0, CharmCurseManager.nGetCount(ECharmCurse.ArmoredHeart));
			// Both rows of the item show the count.
			FrameLoop.Step();
			Assert.Equal("RejuvMenuHave 5", single.m_charmLabel.text);
			Assert.Equal("RejuvMenuHave 5", fivePack.m_charmLabel.text);
		}

		[Fact]
		public void UpgradeBoughtRisesALevelShowsTheNextOneAndIsReportedToFlurry()
		{
			StartGameWithUpgrades(
				new Upgrade { m_Lookup = "UpgradeBatForm", m_IsPowerup = true, m_Levels = new[] { new UpgradeLevel { m_Cost = 500, m_Value = 5f } } },
				new Upgrade { m_Lookup = "UpgradeCopperToSilver", m_IsIAP = true, m_Levels = new[] { new UpgradeLevel { m_Cost = 1, m_Value = 1f } } },
				new Upgrade
				{
					m_Lookup = "UpgradeMaxHealth",
					m_MaxDescriptionLookup = "UpgradeMaxHealthMax",
					m_Levels = new[]
					{
						new UpgradeLevel { m_Lookup = "UpgradeMaxHealth1", m_Cost = 1000, m_Value = 3f },
						new UpgradeLevel { m_Lookup = "UpgradeMaxHealth2", m_Cost = 2500, m_Value = 4f },
					},
				});
			TextAsset english = new TextAsset("UpgradeMaxHealth2 = Level <L>: <I> hearts");
			english.name = "English";
			Localization.instance.Load(english);
			PersistentData.vAdjustCoins(5000);
			LeCryptMenuScreen.selectedStore = GeneralStore.eStoreType.Upgrades;
			GeneralStore store = LoadStoreScene();

			// Neither the power-up nor the upgrade the bank sells is listed.
			StoreListItem maxHealth = Assert.Single(Rows(store));
			Buy(maxHealth);

			Assert.Equal(5000 - 1000, PersistentData.nCoins);
			Assert.Equal(0, UpgradeManager.poGetUpgrade("UpgradeMaxHealth").nGetLevel());
			Assert.Equal("2500", maxHealth.m_price.text);
			Assert.Equal("Level 2: 4 hearts", maxHealth.m_description.text);
			FlurryAgent.LoggedEvent purchased = Assert.Single(FlurryAgent.Instance.loggedEvents, e => e.name == "Purchased");
			Assert.Equal("UpgradeMaxHealth0", purchased.parameters["Item"]);

			// The last level: nothing more to buy.
			Buy(maxHealth);
			Assert.Equal(5000 - 1000 - 2500, PersistentData.nCoins);
			Assert.Equal(1, UpgradeManager.poGetUpgrade("UpgradeMaxHealth").nGetLevel());
			FrameLoop.Step();
			Assert.Equal("StoreMaximumLevel", maxHealth.m_price.text);
			Assert.Equal("UpgradeMaxHealthMax", maxHealth.m_description.text);
		}

		[Fact]
		public void BankListsTheProductsAndMarksThePacksAlreadyOwned()
		{
			apoStartGame();
			WaitForProducts();
			// Every hat is owned: the hat pack is all owned, the blue pack in part (its witch hat).
			for (int i = 1; i < (int)EHatType._Size; ++i)
			{
				ClothingManager.vUnlock((EHatType)i);
			}
			LeCryptMenuScreen.selectedStore = GeneralStore.eStoreType.Bank;
			GeneralStore bank = LoadStoreScene();

			Assert.Equal(BatsStoreKitEventListener.Products.Select(p => p.SKU), Rows(bank).Select(r => r.name));
			StoreListItem hatPack = BankRow(bank, HatPack);
			StoreListItem bluePack = BankRow(bank, BluePack);
			StoreListItem samplerPack = BankRow(bank, SamplerPack);
			Assert.Equal("StorePurchased", hatPack.m_price.text);
			Assert.False(hatPack.m_warningLabel.gameObject.activeSelf);
			Assert.True(bluePack.m_warningLabel.gameObject.activeSelf);
			Assert.False(samplerPack.m_warningLabel.gameObject.activeSelf);
			Assert.Equal("0.00", samplerPack.m_price.text);
		}

		[Fact]
		public void UnpaidPurchaseReloadsTheBankSayingPurchasesAreNotAvailable()
		{
			apoStartGame();
			WaitForProducts();
			LeCryptMenuScreen.selectedStore = GeneralStore.eStoreType.Bank;
			GeneralStore bank = LoadStoreScene();

			Buy(BankRow(bank, SmallCoinPack));

			// The store answers unpaid; once the screen is black, the bank is loaded again.
			Assert.True(FrameLoop.RunUntil(() => SceneManager.isSceneLoading("GeneralStoreWithClipping"), 120));
			Assert.False(SceneManager.isSceneLoaded("GeneralStore"));
			GeneralStore reloaded = LoadStoreScene("GeneralStoreWithClipping");
			StoreListItem notAvailable = Assert.Single(Rows(reloaded));
			Assert.Equal("00 IAPNotAvailable", notAvailable.name);
			Assert.Equal(0, PersistentData.nCoins);
		}

		[Fact]
		public void PaidContentPackUnlocksItsClothesIsSavedAndIsReportedToFlurry()
		{
			apoStartGame();
			WaitForProducts();
			LeCryptMenuScreen.selectedStore = GeneralStore.eStoreType.Bank;
			GeneralStore bank = LoadStoreScene();
			GoogleIAB.vTestMakeNextPurchaseSucceed();

			Buy(BankRow(bank, BluePack));

			// Bought, then consumed: the pack is granted.
			Assert.True(FrameLoop.RunUntil(() => ClothingManager.fIsUnlocked(EHatType.WitchHat), 10));
			Assert.True(ClothingManager.fIsUnlocked(EClothesColor.Turquoise));
			Assert.True(ClothingManager.fIsUnlocked(EClothesColor.LightBlue));
			Assert.True(ClothingManager.fIsUnlocked(ESkinColor.Turquoise));
			Assert.True(ClothingManager.fIsUnlocked(ESkinColor.LightBlue));
			Assert.False(ClothingManager.fIsUnlocked(EHatType.Beret));
			Assert.Contains(FlurryAgent.Instance.loggedEvents, e => e.name == "PurchasedItemPackLe Bleu Pack");

			// Saved with the grant, as the coin packs are: still owned at the next start.
			Restart();
			Assert.True(ClothingManager.fIsUnlocked(EHatType.WitchHat));
		}

		[Fact]
		public void IapUpgradeBoughtInTheBankIsGrantedAtOnceAndItsRowShowsIt()
		{
			// An upgrade the bank sells is for sale while its next level has a cost.
			StartGameWithUpgrades(new Upgrade
			{
				m_Lookup = "UpgradeCopperToSilver",
				m_IsIAP = true,
				m_MaxDescriptionLookup = "UpgradeCopperToSilverMax",
				m_Levels = new[] { new UpgradeLevel { m_Lookup = "UpgradeCopperToSilver1", m_Cost = 1, m_Value = 1f } },
			});
			WaitForProducts();
			LeCryptMenuScreen.selectedStore = GeneralStore.eStoreType.Bank;
			GeneralStore bank = LoadStoreScene();
			StoreListItem row = BankRow(bank, CopperToSilverUpgrade);
			GoogleIAB.vTestMakeNextPurchaseSucceed();

			Buy(row);

			Upgrade upgrade = UpgradeManager.poGetUpgrade("UpgradeCopperToSilver");
			Assert.True(FrameLoop.RunUntil(() => upgrade.nGetLevel() == 0, 10));
			// The store listener brings the row up to date: bought, nothing further to buy.
			FrameLoop.Step();
			Assert.Equal("StorePurchased", row.m_price.text);
			Assert.Equal("UpgradeCopperToSilverMax", row.m_description.text);
			FlurryAgent.LoggedEvent purchased = Assert.Single(FlurryAgent.Instance.loggedEvents, e => e.name == "Purchased");
			Assert.Equal("UpgradeCopperToSilver0", purchased.parameters["Item"]);
		}
	}
}
