using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// Clothing: the unlocks ClothingManager holds, and the hat, clothes colour and skin colour
	/// equipped in the store's clothing list, which LeVamp puts on (ClothingVariantList,
	/// ColorVariantList) and remembers in its prefs.
	public class ClothingTests : World
	{
		private const int ClothesRows = (int)EHatType._Size;
		private const int SkinRows = (int)EHatType._Size + (int)EClothesColor._Size;
		private const string ClothesColor = "_ClothesColor";
		private const string SkinColor = "_SkinColor";

		public ClothingTests()
		{
			apoStartGame();
		}

		/// LeVamp as the Gameplay scene holds it: its hats (the hat variants swap them by name)
		/// and its body, whose material's clothes and skin colours the colour variants set.
		private static LeVamp CreateLeVamp()
		{
			GameObject go = new GameObject("LeVamp");
			go.SetActive(false);
			GameObject normalHat = Child("HatNormal", go);
			GameObject beret = Child("HatBeret", go);
			beret.SetActive(false);
			Material body = Add<SkinnedMeshRenderer>("Body", go).material;
			body.SetColor(ClothesColor, Color.white);
			body.SetColor(SkinColor, Color.white);

			go.AddComponent<AnimationEventList>();
			ClothingVariantList hats = go.AddComponent<ClothingVariantList>();
			hats.m_Variants = new[]
			{
				new ClothingVariant { m_Variant = "Normal", m_PartsToEnable = new Object[] { normalHat }, m_PartsToDisable = new Object[] { beret } },
				new ClothingVariant { m_Variant = "Beret", m_PartsToEnable = new Object[] { beret }, m_PartsToDisable = new Object[] { normalHat } },
			};
			ColorVariantList colours = go.AddComponent<ColorVariantList>();
			colours.m_ClothesVariants = new[] { Tint("Normal", ClothesColor, Color.white), Tint("Pink", ClothesColor, Color.red) };
			colours.m_SkinVariants = new[] { Tint("Normal", SkinColor, Color.white), Tint("Green", SkinColor, Color.green) };
			LeVamp leVamp = go.AddComponent<LeVamp>();
			go.SetActive(true);
			return leVamp;
		}

		private static ColorVariant Tint(string name, string property, Color color)
		{
			return new ColorVariant { m_Variant = name, m_ColorSwap = new[] { new ColorSwap { m_Property = property, m_Color = color } } };
		}

		private static bool Wears(LeVamp leVamp, string part)
		{
			return leVamp.transform.Find(part).gameObject.activeSelf;
		}

		private static Color BodyColor(LeVamp leVamp, string property)
		{
			return leVamp.transform.Find("Body").GetComponent<SkinnedMeshRenderer>().materials[0].GetColor(property);
		}

		/// The GeneralStore scene opened on the clothing list: the table, and the template row
		/// with its labels, its buy and equip buttons (which send PurchaseItem and EquipItem to
		/// the store) and the checkbox that selects it.
		private static GeneralStore OpenClothingStore()
		{
			LeCryptMenuScreen.selectedStore = GeneralStore.eStoreType.Clothes;
			GameObject go = new GameObject("GeneralStore");
			go.SetActive(false);
			GeneralStore store = go.AddComponent<GeneralStore>();
			store.m_itemTable = Add<UITable>("Table", go);
			store.m_HatIcons = new UISprite[(int)EHatType._Size];
			store.m_ClothesColorIcons = new UISprite[(int)EClothesColor._Size];
			store.m_SkinColorIcons = new UISprite[(int)ESkinColor._Size];

			// The template is an asset: it is kept under an object that never wakes.
			GameObject prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			StoreListItem row = Add<StoreListItem>("StoreListItem", prefabs);
			row.gameObject.AddComponent<UICheckbox>().startsChecked = false;
			row.m_name = Add<UILabel>("Name", row.gameObject);
			row.m_description = Add<UILabel>("Description", row.gameObject);
			row.m_price = Add<UILabel>("Price", row.gameObject);
			row.m_buyButton = Button("BuyButton", row.gameObject, null, "PurchaseItem").AddComponent<UIButton>();
			row.m_buyLabel = Add<UILabel>("Label", row.m_buyButton.gameObject);
			row.m_buyLabel.gameObject.AddComponent<UILocalize>();
			row.m_equipButton = Button("EquipButton", row.gameObject, null, "EquipItem").AddComponent<UIButton>();
			store.m_ListItemPrefab = row.gameObject;

			go.SetActive(true);
			Assert.True(FrameLoop.RunUntil(() => store.m_itemTable.transform.childCount > 0, 5));
			FrameLoop.Step();
			return store;
		}

		private static StoreListItem Row(GeneralStore store, int index)
		{
			return store.m_itemTable.transform.Find((index + 10).ToString()).GetComponent<StoreListItem>();
		}

		/// Selects the row, then presses its equip button if it shows; says whether it showed.
		private static bool Equip(GeneralStore store, int index)
		{
			StoreListItem row = Row(store, index);
			Click(row.gameObject);
			FrameLoop.Step();
			if (!row.m_equipButton.gameObject.activeSelf)
			{
				return false;
			}
			Click(row.m_equipButton.gameObject);
			FrameLoop.Step();
			return true;
		}

		[Fact]
		public void HatEquippedInTheStoreIsWornAndWornAgainNextRun()
		{
			LeVamp leVamp = CreateLeVamp();
			Assert.True(Wears(leVamp, "HatNormal"));
			ClothingManager.vUnlock(EHatType.Beret);
			GeneralStore store = OpenClothingStore();

			Assert.True(Equip(store, (int)EHatType.Beret));

			Assert.Equal("Beret", PlayerPrefs.GetString("m_HatVariant"));
			Assert.True(Wears(leVamp, "HatBeret"));
			Assert.False(Wears(leVamp, "HatNormal"));
			Assert.Equal("StoreEquipped", Row(store, (int)EHatType.Beret).m_price.text);

			// The Gameplay scene loaded again: its new LeVamp puts on what the prefs say.
			Object.Destroy(leVamp.gameObject);
			FrameLoop.Step();
			leVamp = CreateLeVamp();
			Assert.True(Wears(leVamp, "HatBeret"));
			Assert.False(Wears(leVamp, "HatNormal"));
		}

		[Fact]
		public void OnlyUnlockedItemsCanBeEquipped()
		{
			LeVamp leVamp = CreateLeVamp();
			// The first item of each list is always unlocked, the others only once bought.
			Assert.True(ClothingManager.fIsUnlocked(EHatType.Normal));
			Assert.False(ClothingManager.fIsUnlocked(EHatType.Beret));
			GeneralStore store = OpenClothingStore();

			Assert.False(Equip(store, (int)EHatType.Beret));
			Assert.False(Equip(store, ClothesRows + (int)EClothesColor.Pink));
			Assert.True(Wears(leVamp, "HatNormal"));
			Assert.Equal(Color.white, BodyColor(leVamp, ClothesColor));
		}

		[Fact]
		public void ClothesAndSkinColoursEquippedInTheStoreTintLeVamp()
		{
			LeVamp leVamp = CreateLeVamp();
			ClothingManager.vUnlock(EClothesColor.Pink);
			ClothingManager.vUnlock(ESkinColor.Green);
			GeneralStore store = OpenClothingStore();

			Assert.True(Equip(store, ClothesRows + (int)EClothesColor.Pink));
			Assert.Equal("Pink", PlayerPrefs.GetString("m_ClothesVariant"));
			Assert.Equal(Color.red, BodyColor(leVamp, ClothesColor));
			Assert.Equal(Color.white, BodyColor(leVamp, SkinColor));

			Assert.True(Equip(store, SkinRows + (int)ESkinColor.Green));
			Assert.Equal("Green", PlayerPrefs.GetString("m_SkinVariant"));
			Assert.Equal(Color.green, BodyColor(leVamp, SkinColor));
			Assert.Equal(Color.red, BodyColor(leVamp, ClothesColor));
		}
	}
}
