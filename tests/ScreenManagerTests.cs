/*
 * Tests ScreenManager, which finds its screens by their type. Four registered screens each sit on
 * their own active GameObject, while PauseScreen is never registered, to check how the manager
 * treats an unknown type. AssertShowing compares each screen's state by its position in _screens.
 */
using UnityEngine;
using Game.Managers;
using Xunit;

namespace Tests
{
	public class MenuScreen : ScreenController
	{
	}

	public class HudScreen : ScreenController
	{
	}

	public class MapScreen : ScreenController
	{
	}

	public class ShopScreen : ScreenController
	{
	}

	/// <summary>
	/// Left out of _screenControllers on purpose, so every call made with it acts on a type the
	/// manager does not hold.
	/// </summary>
	public class PauseScreen : ScreenController
	{
	}

	public class ScreenManagerTests
	{
		private ScreenManager _screenManager;
		private ScreenController[] _screens;

		public ScreenManagerTests()
		{
			// AssertShowing reads the screens in this order: Menu, Hud, Map, Shop.
			_screens = new ScreenController[]
			{
				new GameObject("Menu").AddComponent<MenuScreen>(),
				new GameObject("Hud").AddComponent<HudScreen>(),
				new GameObject("Map").AddComponent<MapScreen>(),
				new GameObject("Shop").AddComponent<ShopScreen>()
			};
			GameObject _managers = Scene.CreateManagers();
			_screenManager = _managers.AddComponent<ScreenManager>();
			Engine.SetField(_screenManager, "_screenControllers", _screens);
			_managers.SetActive(true);
		}

		private void AssertShowing(params bool[] showing)
		{
			for (int i = 0; i < _screens.Length; i++)
			{
				Assert.Equal(showing[i], _screens[i].IsShowing);
			}
		}

		[Fact]
		public void AwakeHidesEveryScreenAndEachCallShowsOrHidesTheNamedOne()
		{
			// Every screen's GameObject starts active, so all of them being hidden shows that
			// Awake hid them.
			AssertShowing(false, false, false, false);

			ScreenManager.Instance.Show<HudScreen>();
			Assert.True(_screenManager.IsShowing<HudScreen>());
			_screenManager.Hide<HudScreen>();
			Assert.False(_screenManager.IsShowing<HudScreen>());
			_screenManager.Toggle<MapScreen>();
			AssertShowing(false, false, true, false);
			_screenManager.Toggle<MapScreen>();
			AssertShowing(false, false, false, false);

			Assert.Same(_screens[3], _screenManager.Get<ShopScreen>());
			// Get returns null for an unregistered type, and Show with that type changes nothing.
			Assert.Null(_screenManager.Get<PauseScreen>());
			_screenManager.Show<PauseScreen>();
			Assert.False(_screenManager.IsShowing<PauseScreen>());
		}

		[Fact]
		public void ChangeScreenHidesTheOthersAndShowsThoseNamed()
		{
			_screenManager.ChangeScreen<MenuScreen>();
			AssertShowing(true, false, false, false);

			// ChangeScreen accepts up to three types; it hides every other screen and shows the
			// ones named.
			_screenManager.ChangeScreen<HudScreen, MapScreen>();
			AssertShowing(false, true, true, false);

			_screenManager.ChangeScreen<MenuScreen, HudScreen, ShopScreen>();
			AssertShowing(true, true, false, true);

			// A type that is not registered leaves the current screens as they are instead of
			// hiding them all.
			_screenManager.ChangeScreen<PauseScreen>();
			AssertShowing(true, true, false, true);
		}
	}
}
