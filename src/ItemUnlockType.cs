/*
 * How an item is unlocked. The values 0, 1 and 2 are the indexes into each InventoryManager item
 * array.
 */
namespace Game.Managers
{
	public enum ItemUnlockType
	{
		NORMAL,
		AD,
		INAPP
	}
}
