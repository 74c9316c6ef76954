/*
 * Product id endings, one for each item type; the shop tests put the package name in front of
 * each.
 */
namespace Game.Utils
{
	public static class InApps
	{
		public static class Ids
		{
			public const string weapon1 = "weapon1";
			public const string grenades1 = "grenades1";
			public const string health1 = "health1";
			public const string armor1 = "armor1";
		}
	}
}
