// Stand-in machinery (not a Unity type): the engine's side of the script lifecycle. Keeps the live objects, finds the
// messages (Awake, OnEnable, Start, Update, ...) by name on each script class, and calls them in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// The messages one script class answers: the most-derived declaration of each name, of any access.
	internal sealed class Messages
	{
		internal MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy,
			OnApplicationPause, OnApplicationFocus, OnTransformParentChanged, OnTriggerEnter2D;
		internal bool HasFrameMessage { get { return Update != null || FixedUpdate != null || LateUpdate != null; } }

		static readonly Dictionary<Type, Messages> s_cache = new Dictionary<Type, Messages>();

		internal static Messages Of(Type t)
		{
			if (s_cache.TryGetValue(t, out Messages m)) return m;
			m = new Messages
			{
				Awake = Lifecycle.FindMethod(t, "Awake", 0), OnEnable = Lifecycle.FindMethod(t, "OnEnable", 0),
				Start = Lifecycle.FindMethod(t, "Start", 0), Update = Lifecycle.FindMethod(t, "Update", 0),
				FixedUpdate = Lifecycle.FindMethod(t, "FixedUpdate", 0), LateUpdate = Lifecycle.FindMethod(t, "LateUpdate", 0),
				OnDisable = Lifecycle.FindMethod(t, "OnDisable", 0), OnDestroy = Lifecycle.FindMethod(t, "OnDestroy", 0),
				OnApplicationPause = Lifecycle.FindMethod(t, "OnApplicationPause", 1),
				OnApplicationFocus = Lifecycle.FindMethod(t, "OnApplicationFocus", 1),
				OnTransformParentChanged = Lifecycle.FindMethod(t, "OnTransformParentChanged", 0),
				OnTriggerEnter2D = Lifecycle.FindMethod(t, "OnTriggerEnter2D", 1),
			};
			s_cache[t] = m;
			return m;
		}
	}

	internal static class Lifecycle
	{
		internal static readonly List<GameObject> s_gameObjects = new List<GameObject>();
		internal static readonly List<ScriptableObject> s_scriptableObjects = new List<ScriptableObject>();
		internal static readonly List<Component> s_frameComponents = new List<Component>();
		internal static readonly List<Component> s_pendingStarts = new List<Component>();
		internal static readonly List<KeyValuePair<Object, float>> s_pendingDestroys = new List<KeyValuePair<Object, float>>();

		internal static MethodInfo FindMethod(Type t, string name, int argCount)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type k = t; k != null && k != typeof(Object); k = k.BaseType)
				foreach (MethodInfo m in k.GetMethods(flags))
					if (m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && m.GetParameters().Length == argCount) return m;
			return null;
		}

		// Calls one message; an exception is logged and does not stop the caller, as in Unity. A message that
		// returns an IEnumerator (Start as a coroutine) is run as a coroutine.
		internal static void Call(Object target, MethodInfo m, object arg = null)
		{
			if (m == null) return;
			try
			{
				object r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
				if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (Exception e) { Debug.LogException(e); }
		}

		// SendMessage: a method of that name taking nothing or the value; returns whether there was one.
		internal static bool CallByName(Component c, string name, object value)
		{
			MethodInfo m = FindMethod(c.GetType(), name, 0);
			if (m == null && (m = FindMethod(c.GetType(), name, 1)) == null) return false;
			Call(c, m, value);
			return true;
		}

		internal static void Register(Component c)
		{
			if (Messages.Of(c.GetType()).HasFrameMessage) s_frameComponents.Add(c);
			if (c is Collider2D collider) Physics2DStep.s_colliders.Add(collider);
			if (c is Collider collider3D) Physics.s_colliders.Add(collider3D);
		}

		// --- Activation ---
		internal static void AwakeAndEnable(Component c)
		{
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				Call(c, Messages.Of(c.GetType()).Awake);
			}
			if (!c.m_destroyed && !c.m_live && c.LifecycleEnabled && c.m_gameObject.activeInHierarchy) Enable(c);
		}

		static void Enable(Component c)
		{
			c.m_live = true;
			Call(c, Messages.Of(c.GetType()).OnEnable);
			if (!c.m_started && !c.m_startQueued)
			{
				c.m_startQueued = true;
				s_pendingStarts.Add(c);
			}
		}

		static void Disable(Component c)
		{
			c.m_live = false;
			Call(c, Messages.Of(c.GetType()).OnDisable);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.m_destroyed || b.m_destroying || !b.m_awoken || !b.m_gameObject.activeInHierarchy) return;
			if (b.m_enabled && !b.m_live) Enable(b);
			else if (!b.m_enabled && b.m_live) Disable(b);
		}

		// The object just became active in the hierarchy: Awake (first time) and OnEnable for each component, then its active children.
		internal static void Activate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (go.m_destroyed || go.m_destroying || !go.activeInHierarchy) return;
				if (!c.m_destroyed && (object)c.m_gameObject == go) AwakeAndEnable(c);
			}
			foreach (Transform child in go.m_transform.m_children.ToArray())
				if (child.m_gameObject.m_activeSelf && child.m_parent == go.m_transform && go.activeInHierarchy) Activate(child.m_gameObject);
		}

		// The object (active in the hierarchy until now) became inactive: OnDisable and coroutines stopped for it and its active children.
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (c.m_live) Disable(c);
				if (c is MonoBehaviour mb) CoroutineRunner.Stop(mb, r => true);
			}
			foreach (Transform child in go.m_transform.m_children.ToArray())
				if (child.m_gameObject.m_activeSelf) Deactivate(child.m_gameObject);
		}

		// To every awoken component of the tree; activeOnly skips inactive objects, as Unity's messages do, except the
		// transform's parent change, which reaches the tree active or not.
		internal static void SendToTree(GameObject go, Func<Messages, MethodInfo> message, object arg = null, bool activeOnly = true)
		{
			if (activeOnly && !go.activeInHierarchy) return;
			foreach (Component c in go.m_components.ToArray())
				if (c.m_awoken && !c.m_destroyed) Call(c, message(Messages.Of(c.GetType())), arg);
			foreach (Transform child in go.m_transform.m_children.ToArray())
				SendToTree(child.m_gameObject, message, arg, activeOnly);
		}

		internal static void SendToAll(Func<Messages, MethodInfo> message, object arg)
		{
			foreach (GameObject go in s_gameObjects.ToArray())
				if (!go.m_destroyed && go.m_transform.m_parent == null) SendToTree(go, message, arg);
		}

		// --- Frame phases ---
		// Start for every component enabled since; those that Start creates are started too, before any Update.
		internal static void RunStarts()
		{
			for (int i = 0; i < s_pendingStarts.Count; i++)
			{
				Component c = s_pendingStarts[i];
				c.m_startQueued = false;
				if (c.m_destroyed || !c.m_live || c.m_started) continue;
				c.m_started = true;
				Call(c, Messages.Of(c.GetType()).Start);
			}
			s_pendingStarts.Clear();
		}

		// Update, FixedUpdate or LateUpdate on every started, enabled component; those added meanwhile wait for the next frame.
		internal static void RunUpdate(Func<Messages, MethodInfo> message)
		{
			for (int i = 0, n = s_frameComponents.Count; i < n; i++)
			{
				Component c = s_frameComponents[i];
				if (c.m_live && c.m_started && !c.m_destroyed) Call(c, message(Messages.Of(c.GetType())));
			}
		}

		// --- Destruction ---
		internal static void ProcessDestroys()
		{
			float now = Time.time + 1e-4f;
			for (int i = 0; i < s_pendingDestroys.Count; i++)
				if (s_pendingDestroys[i].Value <= now)
				{
					Object o = s_pendingDestroys[i].Key;
					s_pendingDestroys.RemoveAt(i--);
					DestroyNow(o);
				}
			s_gameObjects.RemoveAll(g => g.m_destroyed);
			s_scriptableObjects.RemoveAll(s => s.m_destroyed);
			s_frameComponents.RemoveAll(c => c.m_destroyed);
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.m_destroyed || o.m_destroying) return;
			switch (o)
			{
				case GameObject go: DestroyGameObject(go); break;
				case Transform t:
					Debug.LogError("Can't destroy Transform component of '" + t.name + "'. Destroy the game object instead.");
					break;
				case Component c:
					c.m_destroying = true;
					if (c.m_live) Disable(c);
					if (c.m_awoken) Call(c, Messages.Of(c.GetType()).OnDestroy);
					if (c is MonoBehaviour mb) CoroutineRunner.Stop(mb, r => true);
					c.m_gameObject.m_components.Remove(c);
					c.m_destroyed = true;
					break;
				case ScriptableObject so:
					so.m_destroying = true;
					if (so.m_live) { so.m_live = false; Call(so, Messages.Of(so.GetType()).OnDisable); }
					Call(so, Messages.Of(so.GetType()).OnDestroy);
					so.m_destroyed = true;
					break;
				default: o.m_destroyed = true; break;
			}
		}

		// OnDisable (if it was active), then OnDestroy on every awoken component of the object and its children.
		static void DestroyGameObject(GameObject root)
		{
			var all = new List<GameObject>();
			CollectTree(root, all);
			bool wasActive = root.activeInHierarchy;
			foreach (GameObject g in all) g.m_destroying = true;
			if (wasActive) Deactivate(root);
			foreach (GameObject g in all)
				foreach (Component c in g.m_components.ToArray())
					if (c.m_awoken && !c.m_destroyed) Call(c, Messages.Of(c.GetType()).OnDestroy);
			// Detached before being flagged: list removal compares with Object.Equals, where destroyed objects all equal null.
			root.m_transform.m_parent?.m_children.Remove(root.m_transform);
			root.m_transform.m_parent = null;
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_components)
				{
					if (c is MonoBehaviour mb) CoroutineRunner.Stop(mb, r => true);
					c.m_destroyed = true;
				}
				g.m_destroyed = true;
			}
		}

		static void CollectTree(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform child in go.m_transform.m_children) CollectTree(child.m_gameObject, into);
		}

		// Destroys everything (callbacks run) and forgets all state, for FrameDriver.Reset.
		internal static void Clear()
		{
			foreach (GameObject go in s_gameObjects.ToArray())
				if (!go.m_destroyed && go.m_transform.m_parent == null) DestroyNow(go);
			foreach (ScriptableObject so in s_scriptableObjects.ToArray()) DestroyNow(so);
			s_gameObjects.Clear();
			s_scriptableObjects.Clear();
			s_frameComponents.Clear();
			s_pendingStarts.Clear();
			s_pendingDestroys.Clear();
			Physics2DStep.Clear();
			Physics.s_colliders.Clear();
		}
	}
}
