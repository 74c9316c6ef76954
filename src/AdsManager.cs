/*
 * Singleton that hands a rewarded-video request to the ad network and passes the network's bool
 * result on to onShown.
 */
using System;
using Advertising;
using Game.Utils;

namespace Game.Managers
{
	public class AdsManager : Singleton<AdsManager>
	{
		public void ShowShopVideo(Action<bool> onShown)
		{
			AdNetwork.ShowRewardedVideo(onShown);
		}
	}
}
