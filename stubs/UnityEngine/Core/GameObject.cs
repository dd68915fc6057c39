// Stands in for UnityEngine.GameObject: a named node holding a Transform and components, with active state, tag and layer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal Transform m_transform;
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_dontDestroyOnLoad;

		/// <summary>
		/// Unity rejects a layer outside 0 to 31 with an error; this stub accepts any int.
		/// </summary>
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) { Init(name); }

		void Init(string name)
		{
			m_name = name ?? "";
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			Lifecycle.s_gameObjects.Add(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
					if (!t.m_gameObject.m_activeSelf) return false;
				return true;
			}
		}
		/// <summary>
		/// Unity reports an undefined tag as an error; this stub just compares the strings.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag == tag; }

		/// <summary>The first object of that name active in the hierarchy, or null (Unity also takes a '/' path; no caller uses one).</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Lifecycle.s_gameObjects)
				if (!go.m_destroyed && go.activeInHierarchy && go.m_name == name) return go;
			return null;
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			if (m_destroyed || m_destroying) return;
			bool now = activeInHierarchy;
			if (now && !was) Lifecycle.Activate(this);
			else if (was && !now) Lifecycle.Deactivate(this);
		}

		// --- Components ---
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent: '" + componentType + "' is not a non-abstract Component type.");
				return null;
			}
			if (componentType == typeof(RectTransform)) MakeRectTransform();
			if (typeof(Transform).IsAssignableFrom(componentType)) return m_transform;
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.m_Type0 != null && !req.m_Type0.IsAbstract && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			Component c = (Component)Serializer.New(componentType);
			c.m_gameObject = this;
			m_components.Add(c);
			Serializer.Fill(c, 0);
			Lifecycle.Register(c);
			if (activeInHierarchy && !m_destroying) Lifecycle.AwakeAndEnable(c);
			return c;
		}

		// UI components need a RectTransform: the plain Transform is swapped for one, keeping pose and hierarchy.
		internal void MakeRectTransform()
		{
			Transform old = m_transform;
			if (old is RectTransform) return;
			var rt = new RectTransform();
			rt.m_gameObject = this;
			rt.m_localPosition = old.m_localPosition;
			rt.m_localRotation = old.m_localRotation;
			rt.m_localScale = old.m_localScale;
			rt.m_parent = old.m_parent;
			if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
			rt.m_children.AddRange(old.m_children);
			foreach (Transform child in rt.m_children) child.m_parent = rt;
			old.m_children.Clear();
			old.m_destroyed = true;
			m_components[0] = rt;
			m_transform = rt;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>() { var l = new List<T>(); Collect(typeof(T), l, false, false, false); return l.ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); Collect(typeof(T), results, false, false, false); }

		public Component GetComponentInChildren(Type type, bool includeInactive) { var l = new List<Component>(); Collect(type, l, true, includeInactive, true); return l.Count > 0 ? l[0] : null; }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(typeof(T), l, true, includeInactive, false); return l.ToArray(); }

		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
				if (includeInactive || t.m_gameObject.activeInHierarchy)
				{
					Component c = t.m_gameObject.GetComponent(type);
					if (c != null) return c;
				}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T), false); }

		// Depth first, this object first; without includeInactive only objects active in the hierarchy are searched (disabled components still count).
		void Collect<T>(Type type, List<T> into, bool children, bool includeInactive, bool firstOnly)
		{
			if (!children || includeInactive || activeInHierarchy)
				foreach (Component c in m_components)
					if (type.IsInstanceOfType(c))
					{
						into.Add((T)(object)c);
						if (firstOnly) return;
					}
			if (!children) return;
			foreach (Transform child in m_transform.m_children)
			{
				child.m_gameObject.Collect(type, into, true, includeInactive, firstOnly);
				if (firstOnly && into.Count > 0) return;
			}
		}

		// --- Messages by name: to every component of this object (BroadcastMessage: and its children), active objects only ---
		public void SendMessage(string methodName) { Send(methodName, null, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, object value) { Send(methodName, value, SendMessageOptions.RequireReceiver, false); }
		public void BroadcastMessage(string methodName) { Send(methodName, null, SendMessageOptions.RequireReceiver, true); }

		void Send(string methodName, object value, SendMessageOptions options, bool toChildren)
		{
			var targets = new List<Component>();
			if (toChildren) Collect(typeof(Component), targets, true, false, false);
			else if (activeInHierarchy) targets.AddRange(m_components);
			bool received = false;
			foreach (Component c in targets)
				if (!c.m_destroyed) received |= Lifecycle.CallByName(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
