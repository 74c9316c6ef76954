/*
 * Singleton that hands a purchase of productId to the app store, which calls onBought with the
 * product id once it is paid.
 */
using System;
using Purchasing;
using Game.Utils;

namespace Game.Managers
{
	public class InAppsManager : Singleton<InAppsManager>
	{
		public void BuyProduct(string productId, Action<string> onBought)
		{
			AppStore.Purchase(productId, onBought);
		}
	}
}
