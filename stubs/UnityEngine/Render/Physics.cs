// Stand-in for UnityEngine.Physics, Collider, BoxCollider, RaycastHit and Collider2D: Physics.Raycast tests the ray against the
// enabled box colliders of active objects; there are no rigid bodies, forces or 2D contacts.
namespace UnityEngine
{
	public struct RaycastHit
	{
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
