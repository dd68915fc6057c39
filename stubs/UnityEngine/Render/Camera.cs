// Stand-in for UnityEngine.Camera: holds its projection settings and does Unity's screen/world projection maths (draws nothing).
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum TransparencySortMode { Default, Perspective, Orthographic, CustomAxis }

	public class Camera : Behaviour
	{
		[SerializeField] bool m_Orthographic;
		[SerializeField] float m_OrthographicSize = 5f;
		[SerializeField] float m_FieldOfView = 60f;
		[SerializeField] float m_NearClipPlane = 0.3f;
		[SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		float m_Aspect = -1f;

		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public TransparencySortMode transparencySortMode { get; set; }
		public OpaqueSortMode opaqueSortMode { get; set; }

		// Normalized viewport rect; pixelRect is it scaled to the Screen size.
		public Rect pixelRect { get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); } }

		// Width over height of the pixel rect, unless set explicitly.
		public float aspect
		{
			get { if (m_Aspect > 0f) return m_Aspect; Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; }
			set { m_Aspect = value; }
		}

		// First enabled camera tagged MainCamera among the active ones; failing that the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
				{
					if (!c.enabled) continue;
					if (c.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		// Half extents of the view at depth z (camera space): orthographic size, or the frustum at that distance.
		Vector2 HalfExtents(float z)
		{
			float h = m_Orthographic ? m_OrthographicSize : z * (float)System.Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		// Screen point (pixels, z = distance along the view direction) of a world point.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfExtents(local.z);
			Rect r = pixelRect;
			float nx = half.x != 0f ? local.x / half.x : 0f, ny = half.y != 0f ? local.y / half.y : 0f;
			return new Vector3(r.x + (nx + 1f) * 0.5f * r.width, r.y + (ny + 1f) * 0.5f * r.height, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect r = pixelRect;
			Vector2 half = HalfExtents(position.z);
			float nx = (position.x - r.x) / r.width * 2f - 1f, ny = (position.y - r.y) / r.height * 2f - 1f;
			return transform.position + transform.rotation * new Vector3(nx * half.x, ny * half.y, position.z);
		}

		// Ray from the near plane through the screen point: along the view direction when orthographic, from the eye otherwise.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
			return new Ray(near, m_Orthographic ? transform.forward : near - transform.position);
		}
	}
}
