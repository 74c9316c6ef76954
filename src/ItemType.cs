/*
 * The four kinds of shop item; the shop tests read PlayerPrefs keys that end in these names.
 */
namespace Game.Managers
{
	public enum ItemType
	{
		WEAPON,
		GRENADES,
		HEALTH,
		ARMOR
	}
}
