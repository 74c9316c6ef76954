/*
 * Keeps reusable instances of prefabs in queues, one per prefab, so objects are deactivated and
 * reused instead of being destroyed and created again. Awake builds an empty "Pools" root under
 * this object, and Start then runs a coroutine that pre-fills a queue and a child container for
 * each configured prefab, raising progress events and then a loaded event. Pull takes an instance
 * from a queue or makes one. Push deactivates an instance and queues it under the prefab recorded
 * on its IGameObjectPool component.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using Game.Pools;
using Game.Utils;

namespace Game.Managers
{
	public class PoolsManager : Singleton<PoolsManager>
	{
		/// <summary>
		/// Prefabs to pre-fill at start. Each prefab may appear only once, because CreatePool adds
		/// it to _parents with Dictionary.Add, which throws on a duplicate key.
		/// </summary>
		[SerializeField]
		private List<PoolPair> _poolPairs;

		private GameObject _poolParent;
		/// <summary>
		/// Maps each prefab to its "_pool" container. Instances of prefabs not listed here are
		/// parented to the root.
		/// </summary>
		private Dictionary<GameObject, Transform> _parents;
		/// <summary>
		/// Holds the inactive instances, keyed by prefab. FindInContainer adds an empty queue for
		/// any key it has not seen.
		/// </summary>
		private Dictionary<GameObject, Queue<GameObject>> _prefabsPool;

		public event Action OnLoaded;
		public event Action<float> OnLoadProgress;

		void Awake()
		{
			base.Awake();

			_parents = new Dictionary<GameObject, Transform>();
			_prefabsPool = new Dictionary<GameObject, Queue<GameObject>>();

			_poolParent = new GameObject("Pools");
			_poolParent.transform.parent = gameObject.transform;
		}

		void Start()
		{
			StartCoroutine(Initialize());
		}

		/// <summary>
		/// forceInstantiate skips the queue. Otherwise a queued instance is reactivated and its
		/// Init is called. When the queue is empty, a new instance is made only if
		/// instantiateIfNone is set; otherwise the result is null.
		/// </summary>
		public GameObject Pull(GameObject prefab, bool forceInstantiate = false, bool instantiateIfNone = false)
		{
			Transform _parent = _parents.ContainsKey(prefab) ? _parents[prefab] : _poolParent.transform;

			if (forceInstantiate)
			{
				return CreateObject(prefab, _parent);
			}

			GameObject _poolObject = null;
			Queue<GameObject> _container = FindInContainer(prefab);

			if (_container.Count > 0)
			{
				_poolObject = _container.Dequeue();
				_poolObject.SetActive(true);

				IGameObjectPool _gameObjectPool = (IGameObjectPool)_poolObject.GetComponent(typeof(IGameObjectPool));
				_gameObjectPool.Init();
			}

			if (_poolObject == null && instantiateIfNone)
			{
				return CreateObject(prefab, _parent);
			}
			else
			{
				return _poolObject;
			}
		}

		/// <summary>
		/// On success the caller's reference is cleared. An object with no IGameObjectPool is left
		/// active, and its reference is kept.
		/// </summary>
		public void Push(ref GameObject _gameObject, bool retainObject = true)
		{
			if (_gameObject == null)
			{
				return;
			}

			if (retainObject == false)
			{
				Destroy(_gameObject);
				_gameObject = null;
				return;
			}

			IGameObjectPool _gameObjectPool = (IGameObjectPool)_gameObject.GetComponent(typeof(IGameObjectPool));
			GameObject _prefabContainer = null;

			if (_gameObjectPool == null)
			{
				return;
			}
			else
			{
				_prefabContainer = _gameObjectPool.Prefab;
			}

			Queue<GameObject> _container = FindInContainer(_prefabContainer);
			_container.Enqueue(_gameObject);

			_gameObject.SetActive(false);
			_gameObject = null;
		}

		/// <summary>
		/// With destroyObject false, the instances are only dropped from the queue and stay in the
		/// scene, inactive. Removing the parent entry sends later instances of this prefab to the
		/// root.
		/// </summary>
		public void ReleaseItems(GameObject prefab, bool destroyObject = false)
		{
			if (prefab == null)
			{
				return;
			}

			Queue<GameObject> _container = FindInContainer(prefab);

			if (_container == null)
			{
				return;
			}

			while (_container.Count > 0)
			{
				GameObject _poolObject = _container.Dequeue();

				if (destroyObject == true)
				{
					Destroy(_poolObject);
				}
			}

			_parents.Remove(prefab);
		}

		public void ReleasePool()
		{
			foreach (KeyValuePair<GameObject, Queue<GameObject>> _pair in _prefabsPool)
			{
				Queue<GameObject> _container = _pair.Value;

				while (_container.Count > 0)
				{
					GameObject _poolObject = _container.Dequeue();
					Destroy (_poolObject);
				}
			}

			// Destroying the root also destroys every container and anything still parented under
			// one, including pulled objects that stayed in their container.
			Destroy(_poolParent);
			_poolParent = null;
			_poolParent = new GameObject("Pools");
			_poolParent.transform.parent = gameObject.transform;
			_prefabsPool = null;
			_prefabsPool = new Dictionary<GameObject, Queue<GameObject>>();
			_parents = null;
			_parents = new Dictionary<GameObject, Transform>();
		}

		#region private
		/// <summary>
		/// Builds one pool per frame. Progress is reported before the index advances, so with 4
		/// pairs the values are 0, 0.25, 0.5 and 0.75, and only OnLoaded marks the end.
		/// </summary>
		private IEnumerator Initialize()
		{
			for (int i = 0; i < _poolPairs.Count; i++)
			{
				CreatePool(_poolPairs[i].Prefab, _poolPairs[i].Quantity);

				if (OnLoadProgress != null)
				{
					OnLoadProgress((float)i / _poolPairs.Count);
				}
				
				yield return new WaitForEndOfFrame();
			}

			if (OnLoaded != null)
			{
				OnLoaded();
			}

			yield return null;
		}

		/// <summary>
		/// Returns false for a null prefab or a count below 1. Each instance is forced through Pull
		/// and then pushed, so it ends up deactivated in the queue.
		/// </summary>
		private bool CreatePool(GameObject prefab, int count)
		{
			if (prefab == null || count <= 0)
			{
				return false;
			}

			GameObject _parent = new GameObject(prefab.name + "_pool");

			_parents.Add(prefab, _parent.transform);
			_parent.transform.parent = _poolParent.transform;

			for (int i = 0; i < count; i++)
			{
				GameObject _poolObject = Pull(prefab, true);
				Push(ref _poolObject);
			}

			return true;
		}

		private Queue<GameObject> FindInContainer(GameObject prefabContainer)
		{
			if (_prefabsPool.ContainsKey(prefabContainer) == false)
			{
				_prefabsPool.Add(prefabContainer, new Queue<GameObject>());
			}

			return _prefabsPool[prefabContainer];
		}

		/// <summary>
		/// Returns null for a prefab without an IGameObjectPool, and Push ignores a null. The clone
		/// keeps the prefab's name and records the prefab so that Push can find its queue.
		/// </summary>
		private GameObject CreateObject(GameObject prefab, Transform parent)
		{
			IGameObjectPool _newGameObjectPool = (IGameObjectPool)prefab.GetComponent(typeof(IGameObjectPool));
			if (_newGameObjectPool == null)
			{
				Debug.Log("Wrong type of object");
				return null;
			}

			GameObject _poolObject = Instantiate(prefab);
			
			IGameObjectPool _gameObjectPool = (IGameObjectPool)_poolObject.GetComponent(typeof(IGameObjectPool));
			_poolObject.name = prefab.name;
			_gameObjectPool.Prefab = prefab;

			_poolObject.transform.parent = parent;

			return _poolObject;
		}
		#endregion

		#region PoolPair
		[System.Serializable]
		private class PoolPair
		{
			[SerializeField]
			private GameObject _prefab;

			[SerializeField]
			private int _quantity = 1;

			public GameObject Prefab
			{
				get
				{
					return _prefab;
				}
				set
				{
					_prefab = value;
				}
			}

			public int Quantity
			{
				get
				{
					return _quantity;
				}
				set
				{
					_quantity = value;
				}
			}
		}
		#endregion
	}
}
