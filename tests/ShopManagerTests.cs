/*
 * Tests ShopManager unlocking items through rewarded videos and in-app purchases, against the ad
 * network and app store in the stubs. Each test starts from cleared PlayerPrefs and unskipped
 * videos, because both are static and carry over from one test to the next. The test expects
 * ShopManager to switch the InventoryManager selection, save the lock flags and the NoAds flag in
 * PlayerPrefs, and lock AD items again once their time has run out. LoadShop can also build a
 * second ShopManager to check what the first one saved.
 */
using System.Threading;
using UnityEngine;
using Advertising;
using Purchasing;
using Game.Managers;
using Game.Utils;
using Xunit;

namespace Tests
{
	public class ShopManagerTests
	{
		/// <summary>
		/// Product ids are this prefix followed by an InApps.Ids value, for example BasePackageName
		/// + armor1.
		/// </summary>
		private const string BasePackageName = "com.example.robots.strike.fps.shooting.";

		/// <summary>
		/// The items are named by unlock type, so index 0, 1, 2 means NORMAL, AD, INAPP.
		/// </summary>
		private GameObject[] _weapons = CreateItems();
		private GameObject[] _grenades = CreateItems();
		private GameObject[] _health = CreateItems();
		private GameObject[] _armor = CreateItems();
		private InventoryManager _inventoryManager;
		private ShopManager _shopManager;

		public ShopManagerTests()
		{
			// DeleteAll only swaps in empty in-memory prefs, so a file saved by another run is not
			// read here.
			PlayerPrefs.DeleteAll();
			AdNetwork.SkipVideos = false;

			GameObject _managers = Scene.CreateManagers();
			_inventoryManager = _managers.AddComponent<InventoryManager>();
			Engine.SetField(_inventoryManager, "_weapons", _weapons);
			Engine.SetField(_inventoryManager, "_grenades", _grenades);
			Engine.SetField(_inventoryManager, "_health", _health);
			Engine.SetField(_inventoryManager, "_armor", _armor);
			_managers.AddComponent<AdsManager>();
			_managers.AddComponent<InAppsManager>();
			// The shop sits on its own GameObject, which LoadShop activates at once, so
			// ShopManager wakes before the other managers do.
			_shopManager = LoadShop();
			_managers.SetActive(true);
		}

		private static GameObject[] CreateItems()
		{
			return new GameObject[] { new GameObject("NORMAL"), new GameObject("AD"), new GameObject("INAPP") };
		}

		private static ShopManager LoadShop()
		{
			GameObject _shop = Scene.CreateManagers();
			ShopManager _shopManager = _shop.AddComponent<ShopManager>();
			// Makes a grenade AD unlock expire within the 100 ms sleep that the first test uses.
			Engine.SetField(_shopManager, "_grenadesUnlockSeconds", 0.05f);
			_shop.SetActive(true);
			return _shopManager;
		}

		[Fact]
		public void AdVideoUnlocksTheItemUntilItsTimeIsOver()
		{
			Assert.Same(_weapons[0], _inventoryManager.SelectedWeapon);

			ShopManager.Instance.Buy(ItemType.WEAPON, ItemUnlockType.AD);

			Assert.True(_shopManager.CheckBought(ItemType.WEAPON, ItemUnlockType.AD));
			Assert.Same(_weapons[1], _inventoryManager.SelectedWeapon);
			Assert.Equal(1, PlayerPrefs.GetInt(GlobalConstants.Persistence.ItemLockPrefix + GlobalConstants.Persistence.ItemLockADModifier + "WEAPON", 0));
			// Read right after the purchase, the weapon's time left shows 00:59.
			Assert.Equal("00:59", _shopManager.GetTimeLeft(ItemType.WEAPON));

			// A skipped video reports false, so the item stays locked and the NORMAL item stays
			// selected.
			AdNetwork.SkipVideos = true;
			_shopManager.Buy(ItemType.HEALTH, ItemUnlockType.AD);
			Assert.False(_shopManager.CheckBought(ItemType.HEALTH, ItemUnlockType.AD));
			Assert.Same(_health[0], _inventoryManager.SelectedHealth);

			AdNetwork.SkipVideos = false;
			_shopManager.Buy(ItemType.GRENADES, ItemUnlockType.AD);
			Assert.Same(_grenades[1], _inventoryManager.SelectedGrenades);
			Thread.Sleep(100);
			// Only the grenade unlock has expired; its item goes back to NORMAL while the weapon's
			// minute still runs.
			_shopManager.CheckUnlockTime();
			Assert.False(_shopManager.CheckBought(ItemType.GRENADES, ItemUnlockType.AD));
			Assert.Same(_grenades[0], _inventoryManager.SelectedGrenades);
			Assert.True(_shopManager.CheckBought(ItemType.WEAPON, ItemUnlockType.AD));
		}

		[Fact]
		public void InAppUnlocksOnlyWhenTheStoreIsPaid()
		{
			// The store declines an unpaid product, so nothing unlocks and NoAds stays false.
			_shopManager.Buy(ItemType.ARMOR, ItemUnlockType.INAPP);

			Assert.False(_shopManager.CheckBought(ItemType.ARMOR, ItemUnlockType.INAPP));
			Assert.False(_shopManager.NoAds);

			// SetPaid is used up by the next purchase of this id, because Purchase removes it.
			AppStore.SetPaid(BasePackageName + InApps.Ids.armor1);
			_shopManager.Buy(ItemType.ARMOR, ItemUnlockType.INAPP);

			Assert.True(_shopManager.CheckBought(ItemType.ARMOR, ItemUnlockType.INAPP));
			Assert.Same(_armor[2], _inventoryManager.SelectedArmor);
			Assert.True(_shopManager.NoAds);
			Assert.Equal(1, PlayerPrefs.GetInt(GlobalConstants.Persistence.NoAds, 0));
		}

		[Fact]
		public void RefundLocksTheItemAndEndsNoAdsWithTheLastOne()
		{
			// UnlockInAppItem takes a full product id directly, as a store callback would.
			_shopManager.UnlockInAppItem(BasePackageName + InApps.Ids.weapon1);
			_shopManager.UnlockInAppItem(BasePackageName + InApps.Ids.health1);

			_shopManager.TryRefund(BasePackageName + InApps.Ids.weapon1);

			Assert.False(_shopManager.CheckBought(ItemType.WEAPON, ItemUnlockType.INAPP));
			// NoAds stays on while any in-app item is still unlocked, and it is saved as 0 only
			// after the last refund.
			Assert.True(_shopManager.NoAds);

			_shopManager.TryRefund(BasePackageName + InApps.Ids.health1);

			Assert.False(_shopManager.CheckBought(ItemType.HEALTH, ItemUnlockType.INAPP));
			Assert.False(_shopManager.NoAds);
			Assert.Equal(0, PlayerPrefs.GetInt(GlobalConstants.Persistence.NoAds, 1));
		}

		[Fact]
		public void BuyingAnOwnedItemOnlySelectsIt()
		{
			_shopManager.Buy(ItemType.WEAPON, ItemUnlockType.AD);
			AppStore.SetPaid(BasePackageName + InApps.Ids.health1);
			_shopManager.Buy(ItemType.HEALTH, ItemUnlockType.INAPP);
			// From here a video would be skipped and the store would decline, since the earlier
			// SetPaid was used up. The second round of selections can therefore only come from
			// items already owned.
			AdNetwork.SkipVideos = true;

			_shopManager.Buy(ItemType.WEAPON, ItemUnlockType.NORMAL);
			_shopManager.Buy(ItemType.HEALTH, ItemUnlockType.NORMAL);
			Assert.Same(_weapons[0], _inventoryManager.SelectedWeapon);
			Assert.Same(_health[0], _inventoryManager.SelectedHealth);

			_shopManager.Buy(ItemType.WEAPON, ItemUnlockType.AD);
			_shopManager.Buy(ItemType.HEALTH, ItemUnlockType.INAPP);
			Assert.Same(_weapons[1], _inventoryManager.SelectedWeapon);
			Assert.Same(_health[2], _inventoryManager.SelectedHealth);
		}

		[Fact]
		public void ANewShopLoadsWhatTheLastOneSaved()
		{
			_shopManager.Buy(ItemType.WEAPON, ItemUnlockType.AD);
			AppStore.SetPaid(BasePackageName + InApps.Ids.health1);
			_shopManager.Buy(ItemType.HEALTH, ItemUnlockType.INAPP);

			// A second ShopManager wakes and reads the same in-memory PlayerPrefs. It also becomes
			// ShopManager.Instance.
			ShopManager _restarted = LoadShop();

			Assert.True(_restarted.CheckBought(ItemType.WEAPON, ItemUnlockType.AD));
			Assert.True(_restarted.CheckBought(ItemType.HEALTH, ItemUnlockType.INAPP));
			Assert.False(_restarted.CheckBought(ItemType.WEAPON, ItemUnlockType.INAPP));
			Assert.True(_restarted.NoAds);
			// The date is saved to the second, and a second may turn while the shop restarts.
			Assert.Matches("^00:5[89]$", _restarted.GetTimeLeft(ItemType.WEAPON));
		}
	}
}
