// Stands in for UnityEngine.Component: something attached to a GameObject, with shortcuts to its object's components and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;
		// Lifecycle state: Awake called, OnEnable called (and no OnDisable since), Start called, waiting for Start.
		internal bool m_awoken, m_live, m_started, m_startQueued;

		// What the lifecycle treats as "enabled": always for plain components, Behaviour.enabled for behaviours.
		internal virtual bool LifecycleEnabled { get { return true; } }

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject?.m_transform; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
		public bool CompareTag(string tag) { return m_gameObject.CompareTag(tag); }

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { m_gameObject.GetComponents(results); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void BroadcastMessage(string methodName) { m_gameObject.BroadcastMessage(methodName); }
	}
}
