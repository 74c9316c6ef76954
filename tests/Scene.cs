using System;
using System.Reflection;
using UnityEngine;
using Game.Managers;
using Game.Pools;
using Xunit;

// The engine, the singletons and PlayerPrefs are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// Builds scenes as the engine loads them: components on an inactive GameObject, serialized fields set, then activated for Awake.
	internal static class Scene
	{
		public static GameObject CreateManagers()
		{
			GameObject _managers = new GameObject("Managers");
			// Left inactive so Awake waits until the serialized fields are set; Attach wakes
			// components on an active object at once.
			_managers.SetActive(false);
			return _managers;
		}

		public static GameObject CreatePrefab(string name)
		{
			GameObject _prefab = new GameObject(name);
			// Prefabs stay active, so their GameObjectPool wakes as soon as it is added.
			_prefab.AddComponent<GameObjectPool>();
			return _prefab;
		}

		public static object CreatePoolPair(GameObject prefab, int quantity)
		{
			// PoolPair is private to PoolsManager, so it can only be reached by reflection.
			object _pair = Activator.CreateInstance(typeof(PoolsManager).GetNestedType("PoolPair", BindingFlags.NonPublic));
			Engine.SetField(_pair, "_prefab", prefab);
			Engine.SetField(_pair, "_quantity", quantity);
			return _pair;
		}

		public static void RunFrames(int count)
		{
			// Each Update is one frame: first Start calls, then one step of each coroutine.
			for (int i = 0; i < count; i++)
			{
				Engine.Update();
			}
		}
	}
}
