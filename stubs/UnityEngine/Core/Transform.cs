// Stands in for UnityEngine.Transform: position, rotation and scale in a parent/child hierarchy (world pose composed from the parent chain, TRS).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_localPosition;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		internal Transform() { }

		// --- Hierarchy ---
		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_children.Count) throw new System.ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
			return m_children[index];
		}
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		List<Transform> Siblings()
		{
			if (m_parent != null) return m_parent.m_children;
			var roots = new List<Transform>();
			foreach (GameObject go in Lifecycle.s_gameObjects)
				if (!go.m_destroyed && go.m_transform.m_parent == null) roots.Add(go.m_transform);
			return roots;
		}
		public int GetSiblingIndex() { return Siblings().IndexOf(this); }
		// Root objects keep their creation order.
		public void SetSiblingIndex(int index)
		{
			// A root object is left where it is here, while Unity moves it among the scene's root
			// objects.
			if (m_parent == null) return;
			m_parent.m_children.Remove(this);
			m_parent.m_children.Insert(Mathf.Clamp(index, 0, m_parent.m_children.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent) return;
			for (Transform t = p; t != null; t = t.m_parent)
				if (t == this)
				{
					Debug.LogError("SetParent: '" + name + "' can't be made a child of itself or its descendants.");
					return;
				}
			bool was = m_gameObject.activeInHierarchy;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			m_parent?.m_children.Remove(this);
			m_parent = p;
			p?.m_children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				m_localScale = p == null ? scale : Divide(scale, p.lossyScale);
			}
			bool now = m_gameObject.activeInHierarchy;
			if (m_gameObject.m_destroying) return;
			if (now && !was) Lifecycle.Activate(m_gameObject);
			else if (was && !now) Lifecycle.Deactivate(m_gameObject);
			Lifecycle.SendToTree(m_gameObject, m => m.OnTransformParentChanged, null, false);
		}

		// --- Local pose ---
		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }

		// --- World pose ---
		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		// Product of the scales up the chain (exact without rotated, non-uniformly scaled parents, as in Unity).
		public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
			return m_parent == null ? v : m_parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_parent != null) p = m_parent.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(m_localRotation) * (p - m_localPosition), m_localScale);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		static Vector3 Divide(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
		}
	}
}
