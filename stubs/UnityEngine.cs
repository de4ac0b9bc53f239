// Stand-in for the Unity engine (UnityEngine), the host program that runs the game's scripts: not Unity's
// code, only the members the scripts call. It keeps the scene's objects and sends the messages Unity sends
// (Awake, OnEnable, Start, Update, coroutines, LateUpdate, OnApplicationQuit, OnDestroy). Host is the
// stand-in's own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		public static Object Instantiate(Object original)
		{
			return Instantiate(original, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Instantiate(original, t => { t.position = position; t.rotation = rotation; });
		}

		// Clones the GameObject with its children and components; fields that point inside the original point
		// into the clone. The clone is a scene object, so it is woken once placed.
		private static Object Instantiate(Object original, Action<Transform> place)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = source.CloneTree(map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields((Component)pair.Key, (Component)pair.Value, map);
				}
			}
			if (place != null)
			{
				place(clone.transform);
			}
			clone.SendActivation(clone.Tree().ConvertAll(g => false));
			return map[original];
		}

		private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour)
			{
				((Behaviour)to).enabled = ((Behaviour)from).enabled;
			}
			for (Type type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
					{
						// The value is copied as is, so arrays and lists end up shared with the
						// original, and delegates, dictionaries and other fields Unity does not
						// serialize are copied too. Unity gives the clone its own copies of
						// serialized collections and leaves the rest as a new component has them.
						object value = field.GetValue(from);
						Object inClone;
						if (value is Object && map.TryGetValue((Object)value, out inClone))
						{
							value = inClone;
						}
						field.SetValue(to, value);
					}
				}
			}
		}

		public static void Destroy(Object obj)
		{
			// Everything happens at once here, where Unity destroys at the end of the frame, so
			// DestroyImmediate is the same call.
			if (obj == null)
			{
				return;
			}
			GameObject gameObject = obj as GameObject;
			if (gameObject != null)
			{
				gameObject.transform.parent = null;
				foreach (GameObject g in gameObject.Tree())
				{
					GameObject.all.Remove(g);
					if (!g.destroyed)
					{
						// Only OnDestroy is sent; Unity first sends OnDisable to the enabled
						// behaviours of an active object.
						g.components.OfType<MonoBehaviour>().ToList().ForEach(SendOnDestroy);
					}
					g.destroyed = true;
				}
			}
			else if (obj is Component)
			{
				((Component)obj).gameObject.components.Remove((Component)obj);
				SendOnDestroy(obj as MonoBehaviour);
			}
			obj.destroyed = true;
		}

		// Unity sends OnDestroy to the behaviours that were woken.
		private static void SendOnDestroy(MonoBehaviour behaviour)
		{
			if (behaviour != null && behaviour.awoken && !behaviour.destroyed)
			{
				behaviour.Send("OnDestroy");
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			Destroy(obj);
		}

		// Live, active scene objects only.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject gameObject in GameObject.all)
			{
				if (gameObject.Live)
				{
					found.AddRange(gameObject.components.FindAll(type.IsInstanceOfType));
				}
			}
			return found.ToArray();
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool isPrefab;
		private bool active = true;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			all.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return active; } }

		// A scene object (its root is no prefab) that is active with all its parents.
		internal bool Live
		{
			get
			{
				Transform parent = transform.parent;
				return !destroyed && active && (parent == null ? !isPrefab : parent.gameObject.Live);
			}
		}

		public void SetActive(bool value)
		{
			if (active != value)
			{
				List<bool> wasLive = Tree().ConvertAll(g => g.Live);
				active = value;
				SendActivation(wasLive);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			T component = Activator.CreateInstance<T>();
			Attach(component);
			if (Live && component is MonoBehaviour)
			{
				((MonoBehaviour)(object)component).Wake();
			}
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return InChildren<T>(false).FirstOrDefault();
		}

		internal List<T> InChildren<T>(bool includeInactive) where T : Component
		{
			List<T> found = new List<T>();
			foreach (GameObject g in Tree())
			{
				if (includeInactive || g.Live)
				{
					found.AddRange(g.components.OfType<T>());
				}
			}
			return found;
		}

		// This object and all below it, parents before children.
		internal List<GameObject> Tree()
		{
			List<GameObject> tree = new List<GameObject> { this };
			foreach (Transform child in transform.children)
			{
				tree.AddRange(child.gameObject.Tree());
			}
			return tree;
		}

		internal void SendActivation(List<bool> wasLive)
		{
			List<GameObject> tree = Tree();
			for (int i = 0; i < tree.Count; ++i)
			{
				if (tree[i].Live != wasLive[i])
				{
					foreach (MonoBehaviour behaviour in tree[i].components.OfType<MonoBehaviour>().ToList())
					{
						if (tree[i].Live)
						{
							behaviour.Wake();
						}
						else
						{
							// Deactivation only stops coroutines; no OnDisable is sent, unlike
							// Unity.
							behaviour.coroutines.Clear();
						}
					}
				}
			}
		}

		internal GameObject CloneTree(Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(name);
			clone.active = active;
			clone.transform.rotation = transform.rotation;
			clone.transform.local = transform.local;
			map[this] = clone;
			map[transform] = clone.transform;
			foreach (Component component in components.Skip(1))
			{
				map[component] = clone.Attach((Component)Activator.CreateInstance(component.GetType()));
			}
			foreach (Transform child in transform.children)
			{
				Transform childClone = child.gameObject.CloneTree(map).transform;
				childClone.parent = clone.transform;
				childClone.local = child.local;
			}
			return clone;
		}

		private Component Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			return component;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return gameObject.InChildren<T>(includeInactive).ToArray();
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 local;
		private Transform parentTransform;

		public Quaternion rotation { get; set; } = Quaternion.identity;
		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		// Setting the parent keeps the world position, as Unity does by default.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				if (parentTransform != null)
				{
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value != null)
				{
					value.children.Add(this);
				}
				position = world;
			}
		}

		public Vector3 position
		{
			// The parent's rotation is ignored and there is no scale: the world position is the
			// parent's plus local, unlike Unity.
			get { return parentTransform == null ? local : parentTransform.position + local; }
			set { local = parentTransform == null ? value : value - parentTransform.position; }
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Unlike Unity, setting it sends neither OnEnable nor OnDisable.
		/// </summary>
		public bool enabled { get; set; } = true;
	}

	public class Camera : Behaviour
	{
	}

	public class MonoBehaviour : Behaviour
	{
		private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
		internal readonly List<IEnumerator> coroutines = new List<IEnumerator>();
		internal bool awoken;
		internal bool started;

		// Runs to the first yield now; each later step runs after the frame's Update.
		public void StartCoroutine(IEnumerator routine)
		{
			// Yielded values are ignored: each step simply waits one frame, so a yielded wait or
			// nested routine is not honoured as Unity honours it.
			if (routine.MoveNext())
			{
				coroutines.Add(routine);
			}
		}

		internal bool Runs { get { return enabled && !destroyed && gameObject.Live; } }

		internal void Wake()
		{
			if (!awoken)
			{
				awoken = true;
				Send("Awake");
			}
			if (Runs)
			{
				Send("OnEnable");
			}
		}

		// Calls the message by name, private or not, as Unity does.
		internal void Send(string message)
		{
			string key = GetType().FullName + "." + message;
			MethodInfo method;
			if (!messages.TryGetValue(key, out method))
			{
				for (Type type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
				{
					method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				messages[key] = method;
			}
			if (method != null)
			{
				// A message declared to return IEnumerator, such as Start, is only called, so its
				// body never runs; Unity would run it as a coroutine.
				method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
		}
	}

	/// <summary>
	/// The stand-in's own entry, not Unity's: the host program (example, tests) runs frames with it, keeps
	/// prefabs outside the scene and clears the scene.
	/// </summary>
	public static class Host
	{
		// A prefab asset: not in the scene, sent no messages, not found by Find*; Instantiate gives a scene object.
		public static GameObject Prefab(string name)
		{
			GameObject prefab = new GameObject(name);
			prefab.isPrefab = true;
			return prefab;
		}

		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			List<MonoBehaviour> behaviours = Behaviours();
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (behaviour.Runs && !behaviour.started)
				{
					behaviour.started = true;
					behaviour.Send("Start");
				}
			}
			Send(behaviours, "Update");
			foreach (MonoBehaviour behaviour in behaviours)
			{
				foreach (IEnumerator routine in behaviour.coroutines.ToArray())
				{
					// Paused while the behaviour is disabled; Unity keeps running a disabled
					// behaviour's coroutines.
					if (behaviour.Runs && !routine.MoveNext())
					{
						behaviour.coroutines.Remove(routine);
					}
				}
			}
			Send(behaviours, "LateUpdate");
		}

		public static void Clear()
		{
			GameObject.all.ToList().ForEach(Object.Destroy);
		}

		internal static List<MonoBehaviour> Behaviours()
		{
			return GameObject.all.Where(g => g.Live).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}

		internal static void Send(List<MonoBehaviour> behaviours, string message)
		{
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (behaviour.Runs)
				{
					behaviour.Send(message);
				}
			}
		}
	}
}
