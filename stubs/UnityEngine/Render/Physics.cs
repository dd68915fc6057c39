// Stand-in for UnityEngine.Physics, Collider, BoxCollider, RaycastHit and Collider2D: Physics.Raycast tests the ray against the
// enabled box colliders of active objects; there are no rigid bodies, forces or 2D contacts.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		// Nearest hit of the ray on this collider within maxDistance; a ray starting inside does not hit it, as in Unity.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			return enabled && RaycastShape(ray, ref hitInfo, maxDistance);
		}

		internal virtual bool RaycastShape(Ray ray, ref RaycastHit hit, float maxDistance) { return false; }
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		// Slab test in the box's local space; the ray parameter stays the world distance since the mapping is affine.
		internal override bool RaycastShape(Ray ray, ref RaycastHit hit, float maxDistance)
		{
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				float lo = m_Center[i] - m_Size[i] * 0.5f, hi = m_Center[i] + m_Size[i] * 0.5f;
				if (Mathf.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo || o[i] > hi) return false;
					continue;
				}
				float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tMin) { tMin = t1; axis = i; }
				if (t2 < tMax) tMax = t2;
			}
			if (axis < 0 || tMin > tMax || tMin < 0f || tMin > maxDistance) return false;
			Vector3 n = Vector3.zero;
			n[axis] = d[axis] > 0f ? -1f : 1f;
			hit.point = ray.GetPoint(tMin);
			hit.normal = transform.TransformDirection(n).normalized;
			hit.distance = tMin;
			hit.collider = this;
			return true;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		// Nearest collider hit by the ray among the enabled colliders of active objects whose layer is in layerMask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				RaycastHit h;
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.Raycast(ray, out h, maxDistance)) continue;
				if (!found || h.distance < hitInfo.distance) hitInfo = h;
				found = true;
			}
			return found;
		}
	}

	public class Collider2D : Behaviour { }
}
