/*
 * Registers the screen controllers assigned in the inspector under their runtime type name, hides
 * them all in Awake, and shows, hides or swaps them by generic type. ChangeScreen hides every open
 * screen before showing the one requested. Its two- and three-type forms then show further screens
 * on top.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Game.Utils;

namespace Game.Managers
{
	public class ScreenManager : Singleton<ScreenManager>
	{
		[SerializeField]
		private List<ScreenController> _screenControllers;

		/// <summary>
		/// Keys come from GetType().Name, the most-derived class name, so T must be that exact
		/// class and a base class finds nothing. Two controllers of the same class make Add in
		/// Awake throw.
		/// </summary>
		private Dictionary<string, ScreenController> _screenControllersDictionary;

		void Awake()
		{
			base.Awake();

			_screenControllersDictionary = new Dictionary<string, ScreenController>();

			for (int i = 0; i < _screenControllers.Count; i++)
			{
				_screenControllersDictionary.Add(_screenControllers[i].GetType().Name, _screenControllers[i]);

				_screenControllers[i].gameObject.SetActive(false);
			}

		}

		public void Show<T>() where T : ScreenController
		{
			Type _type = typeof(T);

			if (_screenControllersDictionary.ContainsKey(_type.Name) == true)
			{
				_screenControllersDictionary[_type.Name].Show();
			}
		}

		public void Hide<T>() where T : ScreenController
		{
			Type _type = typeof(T);
			
			if (_screenControllersDictionary.ContainsKey(_type.Name) == true)
			{
				_screenControllersDictionary[_type.Name].Hide();
			}
		}

		/// <summary>
		/// Reads the dictionary without a check, so T must be registered or the lookup throws
		/// KeyNotFoundException.
		/// </summary>
		public void Toggle<T>() where T : ScreenController
		{
			Type _type = typeof(T);

			if (_screenControllersDictionary[_type.Name].IsShowing == false)
			{
				_screenControllersDictionary[_type.Name].Show();
			}
			else
			{
				_screenControllersDictionary[_type.Name].Hide();
			}
		}

		public bool IsShowing<T>() where T : ScreenController
		{
			Type _type = typeof(T);
			
			if (_screenControllersDictionary.ContainsKey(_type.Name) == true)
			{
				return _screenControllersDictionary[_type.Name].IsShowing;
			} else {
				return false;
			}
		}

		public T Get<T>() where T : ScreenController
		{
			Type _type = typeof(T);
			
			if (_screenControllersDictionary.ContainsKey(_type.Name) == true)
			{
				return (T) _screenControllersDictionary[_type.Name];
			} else {
				return null;
			}
		}

        private bool Contains<T>() where T : ScreenController
        {
            Type _type = typeof(T);

            if (_screenControllersDictionary.ContainsKey(_type.Name) == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

		/// <summary>
		/// When T is not registered, this returns at once and hides nothing.
		/// </summary>
		public void ChangeScreen<T>() where T : ScreenController
		{
            if (Contains<T>() == false)
            {
                return;
            }

			foreach (KeyValuePair<string, ScreenController> _pair in _screenControllersDictionary)
			{
				if (_pair.Value.IsShowing == true)
				{
					_pair.Value.Hide();
				}
			}

			Show<T>();
		}

		/// <summary>
		/// U is shown even if T was not registered and nothing was hidden. For example,
		/// ChangeScreen&lt;A,B&gt; with A unknown only adds B next to whatever was already open.
		/// </summary>
		public void ChangeScreen<T,U>() where T : ScreenController where U : ScreenController
		{
			ChangeScreen<T>();

            if (Contains<U>() == false)
            {
                return;
            }

			Show<U>();
		}

		public void ChangeScreen<T,U,W>() where T : ScreenController where U : ScreenController where W : ScreenController
		{
			ChangeScreen<T,U>();

            if (Contains<W>() == false)
            {
                return;
            }

			Show<W>();
        }
    }
}
