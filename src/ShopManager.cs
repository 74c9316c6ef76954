/*
 * Tracks unlocks for four categories (weapon, grenades, health, armor), with three slots each:
 * slot 0 is always unlocked, slot 1 is unlocked for a limited time by an ad, and slot 2 by an
 * in-app purchase. Buy records the category, then asks AdsManager or InAppsManager to run the ad
 * or the purchase. Their callbacks unlock the slot, select it in InventoryManager and save it to
 * PlayerPrefs. Load restores the flags and ad expiry times in Awake, CheckUnlockTime relocks
 * expired ad slots, and TryRefund relocks a refunded purchase. Any purchase also sets NoAds.
 */
using UnityEngine;
using Game.Pools;
using Game.Utils;
using System;

namespace Game.Managers
{
	public class ShopManager : Singleton<ShopManager>
	{
		private const string BasePackageName = "com.example.robots.strike.fps.shooting.";

		/// <summary>
		/// How long an ad unlock lasts for each category, in seconds; the value is added to
		/// DateTime.Now when the ad succeeds.
		/// </summary>
		[SerializeField]
		private float _weaponUnlockSeconds = 60;
		[SerializeField]
		private float _grenadesUnlockSeconds = 60;
		[SerializeField]
		private float _healthUnlockSeconds = 60;
		[SerializeField]
		private float _armorUnlockSeconds = 60;

		/// <summary>
		/// Set by any in-app purchase and loaded from PlayerPrefs. TryRefund clears it only once no
		/// in-app slot is still unlocked.
		/// </summary>
		private bool _noAds = false;
		public bool NoAds
		{
			get
			{
				return _noAds;
			}
		}

		/// <summary>
		/// Slots per category. Code indexes slots 1 and 2 directly, so this must stay at least 3.
		/// </summary>
		private int _numberItems = 3;

		private bool[] _unlockedWeapons;
		private bool[] _unlockedGrenades;
		private bool[] _unlockedHealth;
		private bool[] _unlockedArmor;

		/// <summary>
		/// The category of the pending Buy. The ad callback reads it, so a second Buy before that
		/// callback arrives changes which category the ad unlocks.
		/// </summary>
		private ItemType _buyingItemType;

		/// <summary>
		/// Expiry of each ad unlock. DateTime.MinValue counts as already expired, so
		/// CheckUnlockTime relocks slot 1 the first time it runs.
		/// </summary>
		private DateTime _nextWeaponLock = DateTime.MinValue;
		private DateTime _nextGrenadesLock = DateTime.MinValue;
		private DateTime _nextHealthLock = DateTime.MinValue;
		private DateTime _nextArmorLock = DateTime.MinValue;

		void Awake()
		{
			base.Awake();

			// Slot 0 starts unlocked and nothing locks it again. Slots 1 and 2 start locked, and
			// Load then overwrites them with saved values.
			_unlockedWeapons = new bool[_numberItems];
			_unlockedGrenades = new bool[_numberItems];
			_unlockedHealth = new bool[_numberItems];
			_unlockedArmor = new bool[_numberItems];

			_unlockedWeapons[0] = true;
			_unlockedGrenades[0] = true;
			_unlockedHealth[0] = true;
			_unlockedArmor[0] = true;

			for (int i = 1; i < _numberItems; i++)
			{
				_unlockedWeapons[i] = false;
				_unlockedGrenades[i] = false;
				_unlockedHealth[i] = false;
				_unlockedArmor[i] = false;
			}

			Load();
		}

		/// <summary>
		/// A slot that is already unlocked is only selected, through CheckBought with select set.
		/// Otherwise the result arrives later, through OnAdShown or OnInAppBought. An unlock type
		/// other than AD or INAPP does nothing here.
		/// </summary>
		public void Buy(ItemType itemType, ItemUnlockType itemUnlockType)
		{
			if (CheckBought(itemType, itemUnlockType, true) == true)
			{
				return;
			}
			
			_buyingItemType = itemType;

			if (itemUnlockType == ItemUnlockType.AD)
			{
				AdsManager.Instance.ShowShopVideo(OnAdShown);
			} else if (itemUnlockType == ItemUnlockType.INAPP)
			{
				// The product id comes from the category alone, not from itemUnlockType.
				InAppsManager.Instance.BuyProduct(GetProductID(_buyingItemType), OnInAppBought);
			}
		}

		/// <summary>
		/// Compares the id with the same joined ids that GetProductID builds. A match clears that
		/// category's in-app slot and its saved flag. After that, if no category keeps an in-app
		/// slot, NoAds and its saved value are cleared as well, even when the id matched nothing.
		/// </summary>
		public void TryRefund(string producId)
		{
			if (producId == BasePackageName + InApps.Ids.weapon1)
			{
				if (_unlockedWeapons[2] == true)
				{
					_unlockedWeapons[2] = false;
					PlayerPrefs.SetInt(GlobalConstants.Persistence.ItemLockPrefix + 
						GlobalConstants.Persistence.ItemLockInAppModifier + 
						ItemType.WEAPON.ToString(), 0);
				}
			}
			else if (producId == BasePackageName + InApps.Ids.grenades1)
			{
				if (_unlockedGrenades[2] == true)
				{
					_unlockedGrenades[2] = false;
					PlayerPrefs.SetInt(GlobalConstants.Persistence.ItemLockPrefix + 
					                   GlobalConstants.Persistence.ItemLockInAppModifier + 
					                   ItemType.GRENADES.ToString(), 0);
				}
			}
			else if (producId == BasePackageName + InApps.Ids.health1)
			{
				if (_unlockedHealth[2] == true)
				{
					_unlockedHealth[2] = false;
					PlayerPrefs.SetInt(GlobalConstants.Persistence.ItemLockPrefix + 
					                   GlobalConstants.Persistence.ItemLockInAppModifier + 
					                   ItemType.HEALTH.ToString(), 0);
				}
			}
			else if (producId == BasePackageName + InApps.Ids.armor1)
			{
				if (_unlockedArmor[2] == true)
				{
					_unlockedArmor[2] = false;
					PlayerPrefs.SetInt(GlobalConstants.Persistence.ItemLockPrefix + 
					                   GlobalConstants.Persistence.ItemLockInAppModifier + 
					                   ItemType.ARMOR.ToString(), 0);
				}
			}

			if (_unlockedWeapons[2] == false &&
			    _unlockedGrenades[2] == false &&
			    _unlockedHealth[2] == false &&
			    _unlockedArmor[2] == false)
			{
				_noAds = false;
				PlayerPrefs.SetInt(GlobalConstants.Persistence.NoAds, 0);
			}
				
			
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Returns the flag at index (int)itemUnlockType for the category. With select set, an
		/// unlocked item is also selected in InventoryManager. itemType must be one of the four
		/// cases handled here, because any other leaves the array null for the final lookup.
		/// </summary>
		public bool CheckBought(ItemType itemType, ItemUnlockType itemUnlockType, bool select = false)
		{
			bool[] _unlocked = null;

			switch (itemType)
			{
			case ItemType.WEAPON:
				_unlocked = _unlockedWeapons;
				if (_unlocked[(int)itemUnlockType] == true && select == true)
				{
					InventoryManager.Instance.SelectWeapon(itemUnlockType);
				}
				break;
			case ItemType.GRENADES:
				_unlocked = _unlockedGrenades;
				if (_unlocked[(int)itemUnlockType] == true && select == true)
				{
					InventoryManager.Instance.SelectGrenades(itemUnlockType);
				}
				break;
			case ItemType.HEALTH:
				_unlocked = _unlockedHealth;
				if (_unlocked[(int)itemUnlockType] == true && select == true)
				{
					InventoryManager.Instance.SelectHealth(itemUnlockType);
				}
				break;
			case ItemType.ARMOR:
				_unlocked = _unlockedArmor;
				if (_unlocked[(int)itemUnlockType] == true && select == true)
				{
					InventoryManager.Instance.SelectArmor(itemUnlockType);
				}
				break;
            }

            return _unlocked[(int)itemUnlockType];
        }

		/// <summary>
		/// Relocks expired ad slots first, then formats the time left until the category's ad
		/// unlock ends.
		/// </summary>
		public string GetTimeLeft(ItemType itemType)
		{
			CheckUnlockTime();

			switch (itemType)
			{
			case ItemType.WEAPON:
				return FormatTime(_nextWeaponLock - DateTime.Now);
			case ItemType.GRENADES:
				return FormatTime(_nextGrenadesLock - DateTime.Now);
			case ItemType.HEALTH:
				return FormatTime(_nextHealthLock - DateTime.Now);
			case ItemType.ARMOR:
				return FormatTime(_nextArmorLock - DateTime.Now);
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// Uses only the Minutes and Seconds parts, so 90 seconds gives "01:30" and whole hours are
		/// dropped.
		/// </summary>
		private string FormatTime(TimeSpan timeSpan)
		{
			return timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");
		}

		/// <summary>
		/// A flag counts as unlocked only when its saved int is exactly 1. A stored date that
		/// DateTime.TryParse cannot read becomes DateTime.MinValue, so that ad unlock counts as
		/// expired.
		/// </summary>
		private void Load()
		{
			// Each key joins the shared prefix, the AD or in-app modifier and the category name.
			// UnlockAdItem, UnlockInAppItem, TryRefund and CheckUnlockTime write these same keys.
			_unlockedWeapons[1] = PlayerPrefs.GetInt(GlobalConstants.Persistence.ItemLockPrefix + GlobalConstants.Persistence.ItemLockADModifier + ItemType.WEAPON.ToString(), 0) == 1 ? true : false;
			_unlockedWeapons[2] = PlayerPrefs.GetInt(GlobalConstants.Persistence.ItemLockPrefix + GlobalConstants.Persistence.ItemLockInAppModifier + ItemType.WEAPON.ToString(), 0) == 1 ? true : false;
			string _weaponDate = PlayerPrefs.GetString(GlobalConstants.Persistence.NextWeaponLockDate, string.Empty);
			if (string.IsNullOrEmpty(_weaponDate))
			{
				_nextWeaponLock = DateTime.MinValue;
			} else {
				DateTime.TryParse(_weaponDate, out _nextWeaponLock);
			}

			_unlockedGrenades[1] = PlayerPrefs.GetInt(GlobalConstants.Persistence.ItemLockPrefix + GlobalConstants.Persistence.ItemLockADModifier + ItemType.GRENADES.ToString(), 0) == 1 ? true : false;
			_unlockedGrenades[2] = PlayerPrefs.GetInt(GlobalConstants.Persistence.ItemLockPrefix + GlobalConstants.Persistence.ItemLockInAppModifier + ItemType.GRENADES.ToString(), 0) == 1 ? true : false;
			string _grenadesDate = PlayerPrefs.GetString(GlobalConstants.Persistence.NextGrenadesLockDate, string.Empty);
			if (string.IsNullOrEmpty(_grenadesDate))
			{
				_nextGrenadesLock = DateTime.MinValue;
			} else {
				DateTime.TryParse(_grenadesDate, out _nextGrenadesLock);
			}

			_unlockedHealth[1] = PlayerPrefs.GetInt(GlobalConstants.Persistence.ItemLockPrefix + GlobalConstants.Persistence.ItemLockADModifier + ItemType.HEALTH.ToString(), 0) == 1 ? true : false;
			_unlockedHealth[2] = PlayerPrefs.GetInt(GlobalConstants.Persistence.ItemLockPrefix + GlobalConstants.Persistence.ItemLockInAppModifier + ItemType.HEALTH.ToString(), 0) == 1 ? true : false;
			string _healthDate = PlayerPrefs.GetString(GlobalConstants.Persistence.NextHealthLockDate, string.Empty);
			if (string.IsNullOrEmpty(_healthDate))
			{
				_nextHealthLock = DateTime.MinValue;
			} else {
				DateTime.TryParse(_healthDate, out _nextHealthLock);
			}

			_unlockedArmor[1] = PlayerPrefs.GetInt(GlobalConstants.Persistence.ItemLockPrefix + GlobalConstants.Persistence.ItemLockADModifier + ItemType.ARMOR.ToString(), 0) == 1 ? true : false;
			_unlockedArmor[2] = PlayerPrefs.GetInt(GlobalConstants.Persistence.ItemLockPrefix + GlobalConstants.Persistence.ItemLockInAppModifier + ItemType.ARMOR.ToString(), 0) == 1 ? true : false;
			string _armorDate = PlayerPrefs.GetString(GlobalConstants.Persistence.NextArmorLockDate, string.Empty);
			if (string.IsNullOrEmpty(_armorDate))
			{
				_nextArmorLock = DateTime.MinValue;
			} else {
				DateTime.TryParse(_armorDate, out _nextArmorLock);
			}

			_noAds = PlayerPrefs.GetInt(GlobalConstants.Persistence.NoAds, 0) == 1 ? true : false;
		}

		/// <summary>
		/// Switches on _buyingItemType, set by Buy, not on the itemType argument. It unlocks slot 1
		/// and sets the expiry, for example 60 seconds from now with the default. It then selects
		/// the ad item and saves the flag and the expiry, as a date string that Load parses back.
		/// </summary>
		private void UnlockAdItem(ItemType itemType)
		{
			switch (_buyingItemType)
			{
			case ItemType.WEAPON:
				_unlockedWeapons[1] = true;
				_nextWeaponLock = DateTime.Now.AddSeconds(_weaponUnlockSeconds);
				InventoryManager.Instance.SelectWeapon(ItemUnlockType.AD);
				PlayerPrefs.SetInt(GlobalConstants.Persistence.ItemLockPrefix + GlobalConstants.Persistence.ItemLockADModifier + ItemType.WEAPON.ToString(), 1);
				PlayerPrefs.SetString(GlobalConstants.Persistence.NextWeaponLockDate, _nextWeaponLock.ToString());
				break;
			case ItemType.GRENADES:
				_unlockedGrenades[1] = true;
				_nextGrenadesLock = DateTime.Now.AddSeconds(_grenadesUnlockSeconds);
				InventoryManager.Instance.SelectGrenades(ItemUnlockType.AD);
				PlayerPrefs.SetInt(GlobalConstants.Persistence.ItemLockPrefix + GlobalConstants.Persistence.ItemLockADModifier + ItemType.GRENADES.ToString(), 1);
				PlayerPrefs.SetString(GlobalConstants.Persistence.NextGrenadesLockDate, _nextGrenadesLock.ToString());
				break;
			case ItemType.HEALTH:
				_unlockedHealth[1] = true;
				_nextHealthLock = DateTime.Now.AddSeconds(_healthUnlockSeconds);
				InventoryManager.Instance.SelectHealth(ItemUnlockType.AD);
				PlayerPrefs.SetInt(GlobalConstants.Persistence.ItemLockPrefix + GlobalConstants.Persistence.ItemLockADModifier + ItemType.HEALTH.ToString(), 1);
				PlayerPrefs.SetString(GlobalConstants.Persistence.NextHealthLockDate, _nextHealthLock.ToString());
				break;
			case ItemType.ARMOR:
				_unlockedArmor[1] = true;
				_nextArmorLock = DateTime.Now.AddSeconds(_armorUnlockSeconds);
				InventoryManager.Instance.SelectArmor(ItemUnlockType.AD);
				PlayerPrefs.SetInt(GlobalConstants.Persistence.ItemLockPrefix + GlobalConstants.Persistence.ItemLockADModifier + ItemType.ARMOR.ToString(), 1);
				PlayerPrefs.SetString(GlobalConstants.Persistence.NextArmorLockDate, _nextArmorLock.ToString());
				break;
			}

			PlayerPrefs.Save();
		}

		private string GetProductID(ItemType itemType)
		{
			switch (itemType)
			{
			case ItemType.WEAPON:
				return BasePackageName + InApps.Ids.weapon1;
			case ItemType.GRENADES:
				return BasePackageName + InApps.Ids.grenades1;
			case ItemType.HEALTH:
				return BasePackageName + InApps.Ids.health1;
			case ItemType.ARMOR:
				return BasePackageName + InApps.Ids.armor1;
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// Public, and also the target of the purchase callback. An unknown id changes nothing but
		/// still calls PlayerPrefs.Save.
		/// </summary>
		public void UnlockInAppItem(string producId)
		{
			if (producId == BasePackageName + InApps.Ids.weapon1)
			{
				_unlockedWeapons[2] = true;
				_noAds = true;
				InventoryManager.Instance.SelectWeapon(ItemUnlockType.INAPP);
				PlayerPrefs.SetInt(GlobalConstants.Persistence.ItemLockPrefix + 
					GlobalConstants.Persistence.ItemLockInAppModifier + ItemType.WEAPON.ToString(), 1);
				PlayerPrefs.SetInt(GlobalConstants.Persistence.NoAds, 1);
			}
			else if (producId == BasePackageName + InApps.Ids.grenades1)
			{
				_unlockedGrenades[2] = true;
				_noAds = true;
				InventoryManager.Instance.SelectGrenades(ItemUnlockType.INAPP);
				PlayerPrefs.SetInt(GlobalConstants.Persistence.ItemLockPrefix + 
				                   GlobalConstants.Persistence.ItemLockInAppModifier + ItemType.GRENADES.ToString(), 1);
				PlayerPrefs.SetInt(GlobalConstants.Persistence.NoAds, 1);
			}
			else if (producId == BasePackageName + InApps.Ids.health1)
			{
				_unlockedHealth[2] = true;
				_noAds = true;
				InventoryManager.Instance.SelectHealth(ItemUnlockType.INAPP);
				PlayerPrefs.SetInt(GlobalConstants.Persistence.ItemLockPrefix + 
				                   GlobalConstants.Persistence.ItemLockInAppModifier + ItemType.HEALTH.ToString(), 1);
				PlayerPrefs.SetInt(GlobalConstants.Persistence.NoAds, 1);
			}
			else if (producId == BasePackageName + InApps.Ids.armor1)
			{
				_unlockedArmor[2] = true;
				_noAds = true;
				InventoryManager.Instance.SelectArmor(ItemUnlockType.INAPP);
				PlayerPrefs.SetInt(GlobalConstants.Persistence.ItemLockPrefix + 
				                   GlobalConstants.Persistence.ItemLockInAppModifier + ItemType.ARMOR.ToString(), 1);
				PlayerPrefs.SetInt(GlobalConstants.Persistence.NoAds, 1);
			}

			PlayerPrefs.Save();
		}

		/// <summary>
		/// Called before ad unlock state is read. For each category past its expiry, it clears slot
		/// 1 and its saved flag, and if the ad item is the current selection it switches back to
		/// the normal item. It saves only if some category has expired. The expiry itself stays as
		/// it is, so a passed expiry is handled again on every call.
		/// </summary>
		public void CheckUnlockTime()
		{
			bool save = false;
			if (DateTime.Now > _nextWeaponLock)
			{
				_unlockedWeapons[1] = false;
				PlayerPrefs.SetInt(GlobalConstants.Persistence.ItemLockPrefix + GlobalConstants.Persistence.ItemLockADModifier + ItemType.WEAPON.ToString(), 0);
				// Compares the current selection with the ad item, so a player who has already
				// switched to another item keeps that choice.
				if (InventoryManager.Instance.SelectedWeapon == InventoryManager.Instance.WeaponAd)
				{
					InventoryManager.Instance.SelectWeapon(ItemUnlockType.NORMAL);
				}
				save = true;
			}
			if (DateTime.Now > _nextGrenadesLock)
			{
				_unlockedGrenades[1] = false;
				PlayerPrefs.SetInt(GlobalConstants.Persistence.ItemLockPrefix + GlobalConstants.Persistence.ItemLockADModifier + ItemType.GRENADES.ToString(), 0);
				if (InventoryManager.Instance.SelectedGrenades == InventoryManager.Instance.GrenadesAd)
				{
					InventoryManager.Instance.SelectGrenades(ItemUnlockType.NORMAL);
				}
				save = true;
			}
			if (DateTime.Now > _nextHealthLock)
			{
				_unlockedHealth[1] = false;
				PlayerPrefs.SetInt(GlobalConstants.Persistence.ItemLockPrefix + GlobalConstants.Persistence.ItemLockADModifier + ItemType.HEALTH.ToString(), 0);
				if (InventoryManager.Instance.SelectedHealth == InventoryManager.Instance.HealthAd)
				{
					InventoryManager.Instance.SelectHealth(ItemUnlockType.NORMAL);
				}
				save = true;
			}
			if (DateTime.Now > _nextArmorLock)
			{
				_unlockedArmor[1] = false;
				PlayerPrefs.SetInt(GlobalConstants.Persistence.ItemLockPrefix + GlobalConstants.Persistence.ItemLockADModifier + ItemType.ARMOR.ToString(), 0);
				if (InventoryManager.Instance.SelectedArmor == InventoryManager.Instance.ArmorAd)
				{
					InventoryManager.Instance.SelectArmor(ItemUnlockType.NORMAL);
				}
				save = true;
			}

			if (save == true)
			{
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// With success false, nothing is unlocked.
		/// </summary>
		private void OnAdShown(bool success)
		{
			if (success == true)
			{
				UnlockAdItem(_buyingItemType);
			}
		}

		/// <summary>
		/// Passes the product id reported by InAppsManager to UnlockInAppItem.
		/// </summary>
		private void OnInAppBought(string productId)
		{
			UnlockInAppItem(productId);
		}
	}
}
