/*
 * Picks the entry in deviceList that fits the current screen. An exact width and height match
 * wins; failing that, the entry with the closest aspect ratio is chosen. With
 * useForBothLandscapePortrait set, each entry is also tried in its swapped orientation.
 */
using UnityEngine;
using Game.Utils;

namespace Game.Managers
{
	public class ResolutionManager : Singleton<ResolutionManager>
	{
		[System.Serializable]
		public class Device
		{
		    public string name;
		    public int width;
			public int height;
		    public float pixelSize = 1;

		    public Device() { }
		}

		public Device[] deviceList;
			
		private int device = 0;

		public bool useForBothLandscapePortrait;
		
		void Awake()
		{
			base.Awake();

			GetResolution();
		}

		/// <summary>
		/// Example: a 2560x1440 screen, with entries 1920x1080 and 1024x768, has no exact match. It
		/// picks 1920x1080, whose aspect differs by about 0, against about 0.44 for 1024x768.
		/// </summary>
		public void GetResolution()
		{
			device = -1;
			float aspect = (float) Screen.width / Screen.height;

			for (int i = 0; i < deviceList.Length; i++)
			{
				Device row = deviceList[i];
				if (useForBothLandscapePortrait)
				{
					if ((row.width == Screen.width && row.height == Screen.height) || (row.width == Screen.height && row.height == Screen.width))
					{
						device = i;
						break;
					}
				}
				else
				{
					if (row.width == Screen.width && row.height == Screen.height)
					{
						device = i;
						break;
					}
				}
			}

			if (device == -1)
			{
				int bestIndex = -1;
				float bestAspectDiff = 0;

				for (int i = 0; i < deviceList.Length; i++)
				{
					Device row = deviceList[i];
					float deviceAspect = (float) row.width / row.height;
					checkAspect(aspect, deviceAspect, ref i, ref bestAspectDiff, ref bestIndex);

					if (useForBothLandscapePortrait)
					{
						deviceAspect = (float)row.height / row.width;
						checkAspect(aspect, deviceAspect, ref i, ref bestAspectDiff, ref bestIndex);
					}
				}
				device = bestIndex;
			}
		}

		/// <summary>
		/// The first candidate sets the best. A later one replaces it only with a strictly smaller
		/// difference, so on a tie the earlier entry is kept.
		/// </summary>
		private void checkAspect(float aspect, float deviceAspect, ref int i, ref float bestAspectDiff, ref int bestDevice)
		{
			float aspectDiff = Mathf.Abs(aspect - deviceAspect);

			if (bestDevice == -1)
			{
				bestAspectDiff = aspectDiff;
				bestDevice = i;   
			}
			else if (aspectDiff < bestAspectDiff)
			{
				bestAspectDiff = aspectDiff;
				bestDevice = i;
			}
		}

		/// <summary>
		/// Needs deviceList to be non-empty, because the stored index stays -1 when nothing was
		/// chosen.
		/// </summary>
		public Device GetDevice()
		{
			return deviceList[device];
		}
	}
}
