// Plays Unity's part with the engine stand-in: loads the scene as the engine does (serialized fields set before Awake),
// activates it, then runs frames until the pools are loaded and prints the device that ResolutionManager chose.
using System;
using System.Reflection;
using UnityEngine;
using Game.Managers;
using Game.Pools;

namespace Example
{
	/// <summary>
	/// An empty subclass, so that ScreenManager can find this screen by its type.
	/// </summary>
	public class MenuScreen : ScreenController
	{
	}

	public class HudScreen : ScreenController
	{
	}

	public static class Program
	{
		public static void Main(string[] args)
		{
			// int.Parse throws on a non-numeric argument. With no arguments the resolution is
			// 1920x1080.
			int _width = args.Length > 0 ? int.Parse(args[0]) : 1920;
			int _height = args.Length > 1 ? int.Parse(args[1]) : 1080;
			Screen.SetResolution(_width, _height, true);

			GameObject _managers = new GameObject("Managers");
			// Kept inactive so that no Awake runs until every serialized field below has been set.
			_managers.SetActive(false);

			PoolsManager _poolsManager = _managers.AddComponent<PoolsManager>();
			// PoolPair is private, so each pair is built by reflection in CreatePoolPair.
			Engine.SetField(_poolsManager, "_poolPairs", new object[] { CreatePoolPair("Bullet", 5), CreatePoolPair("Grenade", 3) });

			ResolutionManager _resolutionManager = _managers.AddComponent<ResolutionManager>();
			// The devices Awake chooses from, given the Screen size set above. The default
			// 1920x1080 matches "Full HD" exactly.
			Engine.SetField(_resolutionManager, "deviceList", new ResolutionManager.Device[]
			{
				new ResolutionManager.Device { name = "Phone", width = 1280, height = 720 },
				new ResolutionManager.Device { name = "Full HD", width = 1920, height = 1080 },
				new ResolutionManager.Device { name = "Tablet", width = 2048, height = 1536 }
			});

			ScreenManager _screenManager = _managers.AddComponent<ScreenManager>();
			Engine.SetField(_screenManager, "_screenControllers", new ScreenController[]
			{
				new GameObject("Menu").AddComponent<MenuScreen>(),
				new GameObject("Hud").AddComponent<HudScreen>()
			});

			InventoryManager _inventoryManager = _managers.AddComponent<InventoryManager>();
			Engine.SetField(_inventoryManager, "_weapons", CreateItems("Weapon"));
			Engine.SetField(_inventoryManager, "_grenades", CreateItems("Grenades"));
			Engine.SetField(_inventoryManager, "_health", CreateItems("Health"));
			Engine.SetField(_inventoryManager, "_armor", CreateItems("Armor"));

			_managers.AddComponent<AdsManager>();
			_managers.AddComponent<InAppsManager>();
			_managers.AddComponent<ShopManager>();

			// Captured by the OnLoaded lambda; the frame loop below waits on it.
			bool _loaded = false;
			_poolsManager.OnLoadProgress += progress => Console.WriteLine("Load progress: " + progress.ToString("P0"));
			_poolsManager.OnLoaded += () =>
			{
				_loaded = true;
				Console.WriteLine("Pools loaded");
			};

			// Wakes every component in the order it was added, so each Singleton's Instance is set
			// here.
			_managers.SetActive(true);

			// Each Engine.Update runs Start and then steps the waiting coroutines once. If
			// OnLoaded never fires, this loop never ends.
			while (_loaded == false)
			{
				Engine.Update();
			}

			ResolutionManager.Device _device = ResolutionManager.Instance.GetDevice();
			Console.WriteLine("Device: " + _device.name + " " + _device.width + "x" + _device.height);
		}

		// A prefab carrying GameObjectPool, in the private PoolPair that the scene loader fills.
		private static object CreatePoolPair(string prefabName, int quantity)
		{
			GameObject _prefab = new GameObject(prefabName);
			_prefab.AddComponent<GameObjectPool>();

			// The nested type is looked up by name with NonPublic binding flags; renaming PoolPair
			// or its fields breaks this.
			object _pair = Activator.CreateInstance(typeof(PoolsManager).GetNestedType("PoolPair", BindingFlags.NonPublic));
			Engine.SetField(_pair, "_prefab", _prefab);
			Engine.SetField(_pair, "_quantity", quantity);
			return _pair;
		}

		// Blank placeholders for the art: the NORMAL, AD and INAPP item of one type.
		private static GameObject[] CreateItems(string itemName)
		{
			// The order must follow ItemUnlockType, because InventoryManager indexes these arrays
			// by its values.
			return new GameObject[]
			{
				new GameObject(itemName + " " + ItemUnlockType.NORMAL),
				new GameObject(itemName + " " + ItemUnlockType.AD),
				new GameObject(itemName + " " + ItemUnlockType.INAPP)
			};
		}
	}
}
