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
		public Component[] GetComponents(Type type) { return m_gameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { m_gameObject.GetComponents(results); }
		public Component GetComponentInChildren(Type t) { return m_gameObject.GetComponentInChildren(t); }
		public Component GetComponentInChildren(Type t, bool includeInactive) { return m_gameObject.GetComponentInChildren(t, includeInactive); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type t) { return m_gameObject.GetComponentsInChildren(t); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return m_gameObject.GetComponentsInChildren(t, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { m_gameObject.GetComponentsInChildren(results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_gameObject.GetComponentsInChildren(includeInactive, results); }
		public Component GetComponentInParent(Type t) { return m_gameObject.GetComponentInParent(t); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
		public T GetComponentInParent<T>(bool includeInactive) { return m_gameObject.GetComponentInParent<T>(includeInactive); }
		public T[] GetComponentsInParent<T>() { return m_gameObject.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return m_gameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { m_gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object value) { m_gameObject.BroadcastMessage(methodName, value); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, value, options); }
	}
}
