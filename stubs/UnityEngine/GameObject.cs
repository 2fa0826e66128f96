// Stands in for Unity's UnityEngine.GameObject: a node of the scene tree holding components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool asset;
		private bool active = true;
		private string tagName = "Untagged";
		private Transform tr;
		private static Dictionary<string, Type> typesByName = new Dictionary<string, Type>();

		public GameObject(string name)
		{
			this.name = name;
			asset = EngineHost.buildingPrefab;
			tr = new Transform();
			tr.owner = this;
			components.Add(tr);
			EngineHost.objects.Add(this);
		}

		public Transform transform
		{
			get { return tr; }
		}

		public string tag
		{
			get { return tagName; }
			// Any string is accepted as a tag here; Unity throws when the tag being set is not
			// defined in the project.
			set { tagName = value; }
		}

		public bool CompareTag(string tag)
		{
			return tagName == tag;
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get { return active && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); }
		}

		// A scene object that gets life-cycle calls (not a prefab asset, not destroyed).
		internal bool live
		{
			get { return !asset && !destroyed; }
		}

		public void SetActive(bool value)
		{
			if (active == value)
			{
				return;
			}
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy)
			{
				OnHierarchyActive(!was);
			}
		}

		// Awake/OnEnable or OnDisable for this object and its active children.
		internal void OnHierarchyActive(bool on)
		{
			if (!live)
			{
				return;
			}
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					if (on)
					{
						mb.Wake();
					}
					else
					{
						mb.Sleep();
					}
				}
			}
			foreach (Transform child in tr.children.ToArray())
			{
				if (child.gameObject.activeSelf)
				{
					child.gameObject.OnHierarchyActive(on);
				}
			}
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
			{
				if (c is T)
				{
					list.Add((T)(object)c);
				}
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(list, includeInactive);
			return list.ToArray();
		}

		private void CollectInChildren<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			list.AddRange(GetComponents<T>());
			foreach (Transform child in tr.children)
			{
				child.gameObject.CollectInChildren(list, includeInactive);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type type;
			if (!typesByName.TryGetValue(className, out type))
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					bool scripts = a == typeof(Component).Assembly || Array.Exists(a.GetReferencedAssemblies(), delegate(AssemblyName n) { return n.Name == "UnityEngine"; });
					foreach (Type t in scripts ? a.GetTypes() : Type.EmptyTypes)
					{
						if ((t.Name == className || t.FullName == className) && t.IsSubclassOf(typeof(Component)))
						{
							type = t;
						}
					}
				}
				typesByName[className] = type;
			}
			if (type == null)
			{
				Debug.LogError("AddComponent: class '" + className + "' not found");
				return null;
			}
			return AddComponent(type);
		}

		internal Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && live && activeInHierarchy)
			{
				mb.Wake();
			}
			return c;
		}

		internal void Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
			if (c is MonoBehaviour && !asset)
			{
				EngineHost.behaviours.Add((MonoBehaviour)c);
			}
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in components.ToArray())
				{
					if (c is MonoBehaviour && Scripts.Send(c, methodName, value))
					{
						received = true;
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			// The options argument is ignored: each object gets the message with
			// DontRequireReceiver, so no error is logged even when nothing receives it, unlike
			// Unity with RequireReceiver.
			for (Transform t = tr; t != null; t = t.parent)
			{
				t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
			}
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			// Every object in the tree, the root included, gets the message with
			// DontRequireReceiver, so RequireReceiver never logs an error here, as it does in
			// Unity when no receiver is found.
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in tr.children.ToArray())
			{
				child.gameObject.BroadcastMessage(methodName, parameter, options);
			}
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in EngineHost.objects)
			{
				if (go.live && go.activeInHierarchy && go.name == parts[parts.Length - 1] && go.MatchesPath(parts, name.StartsWith("/")))
				{
					return go;
				}
			}
			return null;
		}

		// True when the parents carry the leading names of the path (and, if rooted, nothing above).
		private bool MatchesPath(string[] parts, bool rooted)
		{
			Transform t = tr;
			for (int i = parts.Length - 2; i >= 0; i--)
			{
				t = t.parent;
				if (t == null || t.gameObject.name != parts[i])
				{
					return false;
				}
			}
			return !rooted || t.parent == null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in EngineHost.objects)
			{
				if (go.live && go.activeInHierarchy && go.tagName == tag)
				{
					list.Add(go);
				}
			}
			return list.ToArray();
		}

		internal override void DestroyNow()
		{
			if (destroyed)
			{
				return;
			}
			tr.Detach();
			DestroyTree();
		}

		private void DestroyTree()
		{
			foreach (Component c in components.ToArray())
			{
				c.OnRemoved();
				c.destroyed = true;
			}
			destroyed = true;
			EngineHost.objects.Remove(this);
			foreach (Transform child in tr.children.ToArray())
			{
				child.gameObject.DestroyTree();
			}
		}
	}
}
