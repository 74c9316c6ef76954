/*
 * Tests PoolsManager on two prefabs: three Bullets and one Grenade. Each test builds a new scene
 * through its field initializers and constructor, then runs three frames so that loading can
 * finish. The tests expect loading to build a "Pools" child of Managers holding one "<name>_pool"
 * object per prefab, filled with inactive copies. Pull and Push move objects in and out of these
 * pools, and the release calls empty them.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Managers;
using Game.Pools;
using Xunit;

namespace Tests
{
	public class PoolsManagerTests
	{
		private GameObject _bullet = Scene.CreatePrefab("Bullet");
		private GameObject _grenade = Scene.CreatePrefab("Grenade");
		private GameObject _managers = Scene.CreateManagers();
		private PoolsManager _poolsManager;

		public PoolsManagerTests()
		{
			_poolsManager = _managers.AddComponent<PoolsManager>();
			Engine.SetField(_poolsManager, "_poolPairs", new object[] { Scene.CreatePoolPair(_bullet, 3), Scene.CreatePoolPair(_grenade, 1) });
			_managers.SetActive(true);
		}

		/// <summary>
		/// Child 0 of Managers is the "Pools" object; its children are the pools in PoolPair order.
		/// </summary>
		private Transform GetPool(int index)
		{
			return _managers.transform.GetChild(0).GetChild(index);
		}

		[Fact]
		public void StartFillsEachPoolWithItsQuantityOfInactiveObjects()
		{
			List<object> _events = new List<object>();
			_poolsManager.OnLoadProgress += progress => _events.Add(progress);
			_poolsManager.OnLoaded += () => _events.Add("loaded");

			Scene.RunFrames(3);

			// With two pools, progress is reported before each one: 0/2 = 0 and then 1/2 = 0.5,
			// followed by the loaded event.
			Assert.Equal(new object[] { 0f, 0.5f, "loaded" }, _events);
			Assert.Equal("Pools", _managers.transform.GetChild(0).gameObject.name);
			Assert.Equal("Bullet_pool", GetPool(0).gameObject.name);
			Assert.Equal("Grenade_pool", GetPool(1).gameObject.name);
			Assert.Equal(3, GetPool(0).childCount);
			Assert.Equal(1, GetPool(1).childCount);
			for (int i = 0; i < 3; i++)
			{
				Assert.Equal("Bullet", GetPool(0).GetChild(i).gameObject.name);
				Assert.False(GetPool(0).GetChild(i).gameObject.activeSelf);
			}
		}

		[Fact]
		public void PullActivatesAPooledObjectAndInstantiatesOnlyWhenAsked()
		{
			Scene.RunFrames(3);
			GameObjectPool _pooled = (GameObjectPool)GetPool(1).GetChild(0).gameObject.GetComponent(typeof(GameObjectPool));
			bool _initialized = false;
			_pooled.OnInit += () => _initialized = true;

			// A plain Pull activates a pooled copy and calls its Init, which raises OnInit.
			GameObject _pulled = _poolsManager.Pull(_grenade);

			Assert.Same(_pooled.gameObject, _pulled);
			Assert.True(_pulled.activeSelf);
			Assert.True(_initialized);
			// The only Grenade is now out, so a plain Pull returns null rather than creating one.
			Assert.Null(_poolsManager.Pull(_grenade));

			// The third argument asks Pull to create a copy when the pool is empty, and the copy
			// goes under the Grenade pool.
			GameObject _created = _poolsManager.Pull(_grenade, false, true);
			Assert.NotNull(_created);
			Assert.NotSame(_pulled, _created);
			Assert.Same(GetPool(1), _created.transform.parent);

			// Forcing with the second argument creates a new Bullet even though three are free, so
			// the count goes from 3 to 4.
			GameObject _forced = _poolsManager.Pull(_bullet, true);
			Assert.Same(GetPool(0), _forced.transform.parent);
			Assert.Equal(4, GetPool(0).childCount);
		}

		[Fact]
		public void PushReturnsTheObjectToItsPoolOrDestroysIt()
		{
			Scene.RunFrames(3);
			GameObject _pulled = _poolsManager.Pull(_grenade);
			GameObject _reference = _pulled;

			// Push takes the reference by ref and sets the caller's variable to null after
			// deactivating the object.
			_poolsManager.Push(ref _reference);

			Assert.Null(_reference);
			Assert.False(_pulled.activeSelf);
			Assert.Same(_pulled, _poolsManager.Pull(_grenade));

			_reference = _pulled;
			// Passing false destroys the object instead, so the Grenade pool is left with no
			// children.
			_poolsManager.Push(ref _reference, false);

			Assert.Null(_reference);
			Assert.Equal(0, GetPool(1).childCount);
			Assert.Null(_poolsManager.Pull(_grenade));
		}

		[Fact]
		public void ReleaseItemsEmptiesOnePoolAndReleasePoolEmptiesAll()
		{
			Scene.RunFrames(3);

			// After this release, a forced Pull puts the new Bullet directly under "Pools" and not
			// under Bullet_pool.
			_poolsManager.ReleaseItems(_bullet, true);

			Assert.Null(_poolsManager.Pull(_bullet));
			Assert.Equal(0, GetPool(0).childCount);
			Assert.Same(_managers.transform.GetChild(0), _poolsManager.Pull(_bullet, true).transform.parent);
			Transform _grenadePool = GetPool(1);
			Assert.Equal(1, _grenadePool.childCount);
			Transform _oldPools = _managers.transform.GetChild(0);

			// The test expects every pool emptied and "Pools" replaced by a new object, still one
			// child of Managers.
			_poolsManager.ReleasePool();

			Assert.Null(_poolsManager.Pull(_grenade));
			Assert.Equal(0, _grenadePool.childCount);
			Assert.Equal(1, _managers.transform.childCount);
			Assert.NotSame(_oldPools, _managers.transform.GetChild(0));
			Assert.Same(_managers.transform.GetChild(0), _poolsManager.Pull(_grenade, false, true).transform.parent);
		}
	}
}
