/*
 * PlayerPrefs key names for the shop. ShopManagerTests reads the lock flag as prefix, then
 * modifier, then the ItemType name, as in ItemLock_AD_WEAPON; NoAds and the per-type lock dates
 * are whole keys.
 */
namespace Game.Utils
{
	public static class GlobalConstants
	{
		public static class Persistence
		{
			public const string ItemLockPrefix = "ItemLock_";
			public const string ItemLockADModifier = "AD_";
			public const string ItemLockInAppModifier = "InApp_";
			public const string NoAds = "NoAds";
			public const string NextWeaponLockDate = "NextWeaponLockDate";
			public const string NextGrenadesLockDate = "NextGrenadesLockDate";
			public const string NextHealthLockDate = "NextHealthLockDate";
			public const string NextArmorLockDate = "NextArmorLockDate";
		}
	}
}
