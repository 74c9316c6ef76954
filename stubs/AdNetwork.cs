// Stand-in for the ad network's SDK: no real ad is shown; the rewarded video is reported watched to the end, unless a test sets it to be skipped.
using System;
using UnityEngine;

namespace Advertising
{
	public static class AdNetwork
	{
		private static bool _skipVideos = false;

		internal static bool SkipVideos
		{
			get
			{
				return _skipVideos;
			}
			set
			{
				_skipVideos = value;
			}
		}

		public static void ShowRewardedVideo(Action<bool> onFinished)
		{
			Debug.Log("Ad network: rewarded video " + (_skipVideos ? "skipped" : "watched to the end"));
			onFinished(_skipVideos == false);
		}
	}
}
