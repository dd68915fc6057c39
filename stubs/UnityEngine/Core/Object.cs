// Stands in for UnityEngine.Object: base of everything the engine keeps (name, identity, Instantiate, Destroy, Find, and "destroyed equals null").
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		int m_instanceId;
		internal string m_name = "";
		internal bool m_destroyed;
		internal bool m_destroying;

		// A component's name is its GameObject's name, as in Unity.
		public string name
		{
			get { Component c = this as Component; return c != null && (object)c.m_gameObject != null ? c.m_gameObject.m_name : m_name; }
			set { Component c = this as Component; if (c != null && (object)c.m_gameObject != null) c.m_gameObject.m_name = value; else m_name = value; }
		}

		public int GetInstanceID()
		{
			if (m_instanceId == 0) m_instanceId = Interlocked.Increment(ref s_nextId);
			return m_instanceId;
		}

		public override int GetHashCode() { return GetInstanceID(); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_destroyed; }
		public override string ToString() { return m_destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }

		// --- Instantiate ---
		public static Object Instantiate(Object original) { return Clone(original, null, false, false, default, default); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, false, default, default); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, false, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

		// The clone is built inactive, placed, then activated, so its Awake/OnEnable see the final hierarchy and pose.
		static Object Clone(Object original, Transform parent, bool worldStays, bool setPose, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is GameObject g ? g : original is Component c ? c.m_gameObject : null;
			if ((object)source == null) return Serializer.CloneObject(original);
			Object result = Serializer.CloneHierarchy(original, source, out GameObject root);
			if (!IsNull(parent)) root.m_transform.SetParent(parent, worldStays);
			if (setPose)
			{
				root.m_transform.position = position;
				root.m_transform.rotation = rotation;
			}
			root.SetActive(source.m_activeSelf);
			return result;
		}

		// --- Destroy ---
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj)) Lifecycle.s_pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		public static void DestroyImmediate(Object obj) { Lifecycle.DestroyNow(obj); }
		/// <summary>
		/// allowDestroyingAssets is ignored here. In Unity, destroying an asset without it set to
		/// true gives an error.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Lifecycle.DestroyNow(obj); }

		// Unity keeps whole root objects across scene loads; a component or child marks its root.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.m_gameObject;
			// A child object marks its root here. Unity only logs a warning for a non-root object
			// and keeps nothing.
			if (!IsNull(go)) go.m_transform.root.m_gameObject.m_dontDestroyOnLoad = true;
		}

		// --- Find: only objects active in the hierarchy (plus live ScriptableObjects), subclasses included ---
		public static T[] FindObjectsOfType<T>() where T : Object { return Find(typeof(T), false).ConvertAll(o => (T)o).ToArray(); }
		public static Object FindObjectOfType(Type type) { List<Object> l = Find(type, true); return l.Count > 0 ? l[0] : null; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		static List<Object> Find(Type type, bool firstOnly)
		{
			var found = new List<Object>();
			foreach (GameObject go in Lifecycle.s_gameObjects)
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_components)
					if (type.IsInstanceOfType(c)) found.Add(c);
				if (firstOnly && found.Count > 0) return found;
			}
			foreach (ScriptableObject so in Lifecycle.s_scriptableObjects)
				if (!so.m_destroyed && type.IsInstanceOfType(so)) found.Add(so);
			return found;
		}
	}
}
