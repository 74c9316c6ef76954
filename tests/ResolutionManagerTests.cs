/*
 * Tests ResolutionManager device choice: an exact size match first, then the nearest aspect, then
 * matching either orientation when useForBothLandscapePortrait is set.
 */
using UnityEngine;
using Game.Managers;
using Xunit;

namespace Tests
{
	public class ResolutionManagerTests
	{
		[Fact]
		public void PicksTheMatchingDeviceElseTheNearestAspect()
		{
			// Set before activation, because the test reads GetDevice straight after Awake without
			// calling GetResolution.
			Screen.SetResolution(1280, 720, true);
			GameObject _managers = Scene.CreateManagers();
			ResolutionManager _resolutionManager = _managers.AddComponent<ResolutionManager>();
			Engine.SetField(_resolutionManager, "deviceList", new ResolutionManager.Device[]
			{
				new ResolutionManager.Device { name = "Tablet", width = 2048, height = 1536 },
				new ResolutionManager.Device { name = "Phone", width = 1280, height = 720 }
			});
			_managers.SetActive(true);

			Assert.Equal("Phone", ResolutionManager.Instance.GetDevice().name);

			// No device is 720x1280. Taking aspect as width over height, 0.5625 is closer to the
			// Tablet's 1.333 than to the Phone's 1.778.
			Screen.SetResolution(720, 1280, true);
			_resolutionManager.GetResolution();
			Assert.Equal("Tablet", _resolutionManager.GetDevice().name);

			// With this flag set, the portrait 720x1280 is expected to match the landscape Phone.
			_resolutionManager.useForBothLandscapePortrait = true;
			_resolutionManager.GetResolution();
			Assert.Equal("Phone", _resolutionManager.GetDevice().name);
		}
	}
}
