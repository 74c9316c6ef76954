// Stand-in for the app store's billing: no real store. Every purchase is declined (logged) and nothing is called back,
// unless a test's own call (internal, for the Tests assembly only) has set that product to be paid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Purchasing
{
	public static class AppStore
	{
		private static HashSet<string> _paidProducts = new HashSet<string>();

		internal static void SetPaid(string productId)
		{
			_paidProducts.Add(productId);
		}

		public static void Purchase(string productId, Action<string> onPaid)
		{
			if (_paidProducts.Remove(productId) == false)
			{
				Debug.Log("App store: purchase of " + productId + " declined, unpaid");
				return;
			}

			onPaid(productId);
		}
	}
}
