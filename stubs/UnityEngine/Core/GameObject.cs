// Stand-in for Unity's UnityEngine.GameObject: a named object holding its components (always a Transform first),
// with activation, tags, component look-ups and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Construction registers the object with Engine, into the scene being built or else the active
	/// one, before the Transform is attached, so the object is already placed when the Transform
	/// becomes component zero. SetActive and AddComponent go through Engine to send Awake, OnEnable
	/// and OnDisable, and the Find methods search only objects in loaded scenes.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Engine.SceneData m_scene;
		internal bool m_isAsset;
		internal bool m_dying;
		bool m_activeSelf = true;
		string m_tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			Engine.RegisterObject(this);
			Engine.Attach(this, new Transform());
		}

		public Transform transform
		{
			get { return (Transform)m_components[0]; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed || !m_activeSelf)
					return false;
				Transform parent = transform.parent;
				return (object)parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public string tag
		{
			get { return m_tag; }
			set { m_tag = value ?? "Untagged"; }
		}

		public bool CompareTag(string tag)
		{
			return m_tag == tag;
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value || m_destroyed)
				return;
			m_activeSelf = value;
			Engine.RefreshTree(this);
		}

		// Components

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(RectTransform))
			{
				// a RectTransform takes the place of the plain Transform, keeping its links
				if (transform is RectTransform)
					return transform;
				RectTransform rect = new RectTransform();
				Engine.ReplaceTransform(this, rect);
				return rect;
			}
			// what [RequireComponent] names comes first, as in Unity
			foreach (RequireComponent need in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new Type[] { need.m_Type0, need.m_Type1, need.m_Type2 })
					if (t != null && (object)GetComponent(t) == null)
						AddComponent(t);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Engine.Attach(this, c);
			return c;
		}

		static bool Matches(Component c, Type type)
		{
			return !c.m_destroyed && type.IsInstanceOfType(c);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
				if (Matches(c, typeof(T)))
					return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (Matches(c, type))
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_components)
				if (Matches(c, typeof(T)))
					list.Add((T)(object)c);
			return list.ToArray();
		}

		// this object first, then its children depth first; inactive objects only when asked
		internal void CollectInChildren(Type type, bool includeInactive, List<Component> results, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in m_components)
			{
				if (Matches(c, type))
				{
					results.Add(c);
					if (firstOnly)
						return;
				}
			}
			foreach (Transform child in transform.m_children.ToArray())
			{
				child.gameObject.CollectInChildren(type, includeInactive, results, firstOnly);
				if (firstOnly && results.Count > 0)
					return;
			}
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list, true);
			return list.Count > 0 ? list[0] : null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, found, false);
			List<T> list = new List<T>();
			foreach (Component c in found)
				list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; (object)t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy)
					continue;
				Component c = t.gameObject.GetComponent(type);
				if ((object)c != null)
					return c;
			}
			return null;
		}

		// Find

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in Engine.SceneObjects())
				{
					if ((object)go.transform.parent != null || go.name != rootName || !go.activeInHierarchy)
						continue;
					if (slash < 0)
						return go;
					Transform found = go.transform.Find(path.Substring(slash + 1));
					if ((object)found != null && found.gameObject.activeInHierarchy)
						return found.gameObject;
				}
				return null;
			}
			foreach (GameObject go in Engine.SceneObjects())
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		/// <summary>
		/// A tag that was never defined simply gives null in this stub, which keeps no list of
		/// defined tags, unlike Unity, which throws for an undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (go.m_tag == tag && go.activeInHierarchy)
					return go;
			return null;
		}

		// Messages

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_destroyed)
					continue;
				if (Messages.Send(mb, methodName, value))
					received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

	}
}
