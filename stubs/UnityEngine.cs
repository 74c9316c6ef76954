// Stand-in for the Unity engine: not Unity, only the members that the project calls, behaving as Unity does where the scripts rely on it.
// Engine.Update() plays one frame; Engine.SetField plays the scene loader, setting serialized fields before Awake.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	public class WaitForEndOfFrame
	{
	}

	public static class Engine
	{
		private static List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		private static List<IEnumerator> _coroutines = new List<IEnumerator>();

		// Runs one frame: Start for each active component that has not started, then each waiting coroutine once.
		public static void Update()
		{
			List<IEnumerator> _waiting = _coroutines;
			_coroutines = new List<IEnumerator>();

			foreach (MonoBehaviour _behaviour in _behaviours.ToArray())
			{
				if (_behaviour.Started == false && _behaviour.gameObject.activeSelf == true)
				{
					_behaviour.Started = true;
					Call(_behaviour, "Start");
				}
			}

			// Whatever a coroutine yields is ignored and it resumes on the next Update; Unity
			// resumes WaitForEndOfFrame at the end of the same frame.
			foreach (IEnumerator _routine in _waiting)
			{
				Run(_routine);
			}
		}

		// Sets a [SerializeField] or public field by name, as the scene loader does before Awake; a list field is filled from the given items.
		public static void SetField(object target, string name, object value)
		{
			FieldInfo _field = FindSerializedFields(target.GetType()).Find(field => field.Name == name);
			if (_field == null)
			{
				throw new ArgumentException(name + " is not a serialized field of " + target.GetType().Name);
			}

			if (value is IEnumerable && _field.FieldType.IsInstanceOfType(value) == false)
			{
				IList _list = (IList)Activator.CreateInstance(_field.FieldType);
				foreach (object _item in (IEnumerable)value)
				{
					_list.Add(_item);
				}
				value = _list;
			}

			_field.SetValue(target, value);
		}

		internal static List<FieldInfo> FindSerializedFields(Type type)
		{
			List<FieldInfo> _fields = new List<FieldInfo>();
			for (; type != null; type = type.BaseType)
			{
				foreach (FieldInfo _field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (_field.IsPublic || _field.IsDefined(typeof(SerializeField)))
					{
						_fields.Add(_field);
					}
				}
			}
			return _fields;
		}

		internal static void Add(Component component)
		{
			MonoBehaviour _behaviour = component as MonoBehaviour;
			if (_behaviour != null)
			{
				_behaviours.Add(_behaviour);
			}
		}

		internal static void Remove(Component component)
		{
			_behaviours.Remove(component as MonoBehaviour);
		}

		internal static void Wake(Component component)
		{
			MonoBehaviour _behaviour = component as MonoBehaviour;
			if (_behaviour != null && _behaviour.Awoken == false)
			{
				_behaviour.Awoken = true;
				Call(_behaviour, "Awake");
			}
		}

		internal static void Run(IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				_coroutines.Add(routine);
			}
		}

		// Calls the script's own Awake or Start, private or not, the most derived one as Unity does.
		private static void Call(MonoBehaviour behaviour, string methodName)
		{
			for (Type _type = behaviour.GetType(); _type != typeof(MonoBehaviour); _type = _type.BaseType)
			{
				MethodInfo _method = _type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
				if (_method != null)
				{
					_method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
					return;
				}
			}
		}
	}

	public class Object
	{
		private string _name;

		public string name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		// Clones a GameObject with copies of its components' serialized fields, keeping its active state; Awake runs if it is active.
		public static GameObject Instantiate(GameObject original)
		{
			GameObject _clone = new GameObject(original.name + "(Clone)");
			_clone.SetActive(false);

			// Children are not copied, unlike Unity's Instantiate, which clones the whole
			// hierarchy.
			foreach (Component _component in original.Components)
			{
				if (_component is Transform)
				{
					continue;
				}

				Component _copy = (Component)Activator.CreateInstance(_component.GetType());
				foreach (FieldInfo _field in Engine.FindSerializedFields(_component.GetType()))
				{
					_field.SetValue(_copy, _field.GetValue(_component));
				}
				_clone.Attach(_copy);
			}

			_clone.SetActive(original.activeSelf);
			return _clone;
		}

		// Takes a GameObject and its children out of the scene: off its parent, and their scripts get no more frames.
		public static void Destroy(Object obj)
		{
			// Unlike Unity, removal happens at once rather than at the end of the frame, and a
			// Component passed alone is not removed.
			GameObject _gameObject = obj as GameObject;
			if (_gameObject != null)
			{
				while (_gameObject.transform.childCount > 0)
				{
					Destroy(_gameObject.transform.GetChild(0).gameObject);
				}
				_gameObject.transform.parent = null;
				foreach (Component _component in _gameObject.Components)
				{
					Engine.Remove(_component);
				}
			}
		}
	}

	public class GameObject : Object
	{
		private List<Component> _components = new List<Component>();
		private bool _activeSelf = true;
		private Transform _transform;

		public GameObject(string name)
		{
			this.name = name;
			_transform = AddComponent<Transform>();
		}

		public Transform transform
		{
			get
			{
				return _transform;
			}
		}

		public bool activeSelf
		{
			get
			{
				return _activeSelf;
			}
		}

		internal List<Component> Components
		{
			get
			{
				return _components;
			}
		}

		public void SetActive(bool value)
		{
			_activeSelf = value;

			if (value == true)
			{
				// Only this object's own components wake; in Unity, activating it also wakes its
				// active children.
				foreach (Component _component in _components.ToArray())
				{
					Engine.Wake(_component);
				}
			}
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T _component = new T();
			Attach(_component);
			return _component;
		}

		public Component GetComponent(Type type)
		{
			return _components.Find(component => type.IsInstanceOfType(component));
		}

		internal void Attach(Component component)
		{
			component.gameObject = this;
			_components.Add(component);
			Engine.Add(component);

			if (_activeSelf == true)
			{
				Engine.Wake(component);
			}
		}
	}

	public class Component : Object
	{
		private GameObject _gameObject;

		public GameObject gameObject
		{
			get
			{
				return _gameObject;
			}
			internal set
			{
				_gameObject = value;
			}
		}

		public Transform transform
		{
			get
			{
				return _gameObject.transform;
			}
		}
	}

	public class Transform : Component
	{
		private Transform _parent;
		private List<Transform> _children = new List<Transform>();

		public Transform parent
		{
			get
			{
				return _parent;
			}
			set
			{
				if (_parent != null)
				{
					_parent._children.Remove(this);
				}

				_parent = value;

				if (_parent != null)
				{
					_parent._children.Add(this);
				}
			}
		}

		public int childCount
		{
			get
			{
				return _children.Count;
			}
		}

		public Transform GetChild(int index)
		{
			return _children[index];
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool Awoken;
		internal bool Started;

		// Runs the coroutine to its first yield; the engine resumes it once a frame.
		public void StartCoroutine(IEnumerator routine)
		{
			Engine.Run(routine);
		}
	}

	public static class Screen
	{
		private static int _width = 1920;
		private static int _height = 1080;

		public static int width
		{
			get
			{
				return _width;
			}
		}

		public static int height
		{
			get
			{
				return _height;
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// fullscreen is ignored here; in Unity it also sets the fullscreen mode.
			_width = width;
			_height = height;
		}
	}

	public static class Mathf
	{
		public static float Abs(float f)
		{
			return Math.Abs(f);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	// Kept in memory; Save writes them to PlayerPrefs.json in the program's own folder, read back on the next run.
	public static class PlayerPrefs
	{
		private static readonly string FilePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
		private static Prefs _prefs = Read();

		public static int GetInt(string key, int defaultValue)
		{
			int _value;
			return _prefs.Ints.TryGetValue(key, out _value) ? _value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			_prefs.Ints[key] = value;
		}

		public static string GetString(string key, string defaultValue)
		{
			string _value;
			return _prefs.Strings.TryGetValue(key, out _value) ? _value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			_prefs.Strings[key] = value;
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(_prefs));
		}

		public static void DeleteAll()
		{
			_prefs = new Prefs();
		}

		private static Prefs Read()
		{
			return File.Exists(FilePath) ? JsonSerializer.Deserialize<Prefs>(File.ReadAllText(FilePath)) : new Prefs();
		}

		private class Prefs
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}
	}
}
