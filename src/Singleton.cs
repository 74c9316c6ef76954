/*
 * Base class that keeps one static instance for each T, set in Awake, so the component of T that
 * wakes last replaces any earlier one.
 */
using UnityEngine;

namespace Game.Utils
{
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				return _instance;
			}
		}

		protected void Awake()
		{
			_instance = this as T;
		}
	}
}
