/*
 * Pool component carried by a prefab: it keeps a prefab reference and, when Init is called, raises
 * OnInit if any handler is attached.
 */
using UnityEngine;
using System;

namespace Game.Pools
{
	public class GameObjectPool : MonoBehaviour, IGameObjectPool
	{
		private GameObject _prefab;

		public event Action OnInit;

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

		public void Init()
		{
			if (OnInit != null)
			{
				OnInit();
			}
		}
	}
}
