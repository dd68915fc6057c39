// Stand-in for UnityEngine.Physics, Collider, BoxCollider, RaycastHit, Collider2D, BoxCollider2D and the 2D trigger
// contacts. In 3D, a raycast returns the nearest enabled box collider (center and size in the object's space, placed by
// its transform) on an active object that the ray passes through; a collider keeps its enabled state. In 2D, boxes (size
// and offset in the object's space, placed by its transform) are tested each frame, and each new overlap of a trigger with
// another collider sends OnTriggerEnter2D to the scripts of both objects. There are no rigid bodies or forces.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Transform transform { get; internal set; }
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		// The distance along the ray at which it enters the shape, or a negative value if it misses.
		internal virtual float Enter(Ray ray) { return -1f; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		// Slabs in the object's space: the ray is carried there (a point maps to the point at the same distance).
		internal override float Enter(Ray ray)
		{
			Vector3 lo = transform.InverseTransformPoint(ray.origin) - center;
			Vector3 ld = transform.InverseTransformPoint(ray.origin + ray.direction) - center - lo;
			float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z }, h = { Mathf.Abs(size.x) * 0.5f, Mathf.Abs(size.y) * 0.5f, Mathf.Abs(size.z) * 0.5f };
			float near = 0f, far = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < -h[i] || o[i] > h[i]) return -1f;
					continue;
				}
				float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
				if (near > far) return -1f;
			}
			return near;
		}
	}

	public static class Physics
	{
		internal static readonly List<Collider> s_colliders = new List<Collider>();

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			s_colliders.RemoveAll(c => c.m_destroyed);
			float nearest = float.MaxValue;
			foreach (Collider c in s_colliders)
			{
				if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
				float distance = c.Enter(ray);
				if (distance >= 0f && distance < nearest)
				{
					nearest = distance;
					hitInfo.transform = c.transform;
				}
			}
			return hitInfo.transform != null;
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		// The shape's corners in world space (x, y), in order around it.
		internal virtual Vector2[] Corners() { return new Vector2[0]; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override Vector2[] Corners()
		{
			Vector2 h = size * 0.5f;
			var corners = new Vector2[4];
			for (int i = 0; i < 4; i++)
			{
				var local = new Vector2(i == 1 || i == 2 ? h.x : -h.x, i >= 2 ? h.y : -h.y);
				corners[i] = transform.TransformPoint(offset + local);
			}
			return corners;
		}
	}

	// Stand-in machinery (not a Unity type): the 2D contact step that the frame driver runs after FixedUpdate.
	internal static class Physics2DStep
	{
		internal static readonly List<Collider2D> s_colliders = new List<Collider2D>();
		static HashSet<(Collider2D, Collider2D)> s_touching = new HashSet<(Collider2D, Collider2D)>();

		internal static void Run()
		{
			s_colliders.RemoveAll(c => c.m_destroyed);
			var live = s_colliders.FindAll(c => c.isActiveAndEnabled);
			var shapes = live.ConvertAll(c => c.Corners());
			var touching = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider2D a = live[i], b = live[j];
					if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || !Overlap(shapes[i], shapes[j])) continue;
					touching.Add((a, b));
					if (s_touching.Contains((a, b))) continue;
					Send(a, b);
					Send(b, a);
				}
			s_touching = touching;
		}

		static void Send(Collider2D to, Collider2D other)
		{
			if (!to.isActiveAndEnabled) return;
			foreach (Component c in to.gameObject.m_components.ToArray())
				if (c is MonoBehaviour && c.m_live) Lifecycle.Call(c, Messages.Of(c.GetType()).OnTriggerEnter2D, other);
		}

		// Separating axes: convex shapes overlap unless the edge normal of one of them parts their projections.
		static bool Overlap(Vector2[] a, Vector2[] b)
		{
			if (a.Length == 0 || b.Length == 0) return false;
			foreach (Vector2[] shape in new[] { a, b })
				for (int i = 0; i < shape.Length; i++)
				{
					Vector2 edge = shape[(i + 1) % shape.Length] - shape[i];
					var axis = new Vector2(-edge.y, edge.x);
					float aMin = float.MaxValue, aMax = float.MinValue, bMin = float.MaxValue, bMax = float.MinValue;
					foreach (Vector2 p in a) { float d = p.x * axis.x + p.y * axis.y; aMin = Mathf.Min(aMin, d); aMax = Mathf.Max(aMax, d); }
					foreach (Vector2 p in b) { float d = p.x * axis.x + p.y * axis.y; bMin = Mathf.Min(bMin, d); bMax = Mathf.Max(bMax, d); }
					if (aMax < bMin || bMax < aMin) return false;
				}
			return true;
		}

		internal static void Clear()
		{
			s_colliders.Clear();
			s_touching.Clear();
		}
	}
}
