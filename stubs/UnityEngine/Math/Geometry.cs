// Stand-in for UnityEngine.Bounds, Ray and Plane: box, half-line and plane maths.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

		public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
		public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			m_Extents = (max - min) * 0.5f;
			m_Center = min + m_Extents;
		}

		// Grows the box to take in the point.
		public void Encapsulate(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			SetMinMax(new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z)),
				new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z)));
		}

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center, m_Extents); }
	}

	// Ray: a half-line with a normalized direction.
	[Serializable]
	public struct Ray
	{
		[SerializeField] Vector3 m_Origin;
		[SerializeField] Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

		public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", m_Origin, m_Direction); }
	}

	// Plane: the points p with Dot(normal, p) + distance == 0.
	[Serializable]
	public struct Plane
	{
		[SerializeField] Vector3 m_Normal;
		[SerializeField] float m_Distance;

		public Plane(Vector3 inNormal, Vector3 inPoint) { m_Normal = inNormal.normalized; m_Distance = -Vector3.Dot(m_Normal, inPoint); }

		public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint)
		{
			m_Normal = inNormal.normalized;
			m_Distance = -Vector3.Dot(m_Normal, inPoint);
		}

		// Distance along the ray to the plane; false when the ray is parallel or the hit lies behind its origin
		// (enter is then 0 or negative, as Unity).
		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, m_Normal);
			float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
			if (Mathf.Approximately(vdot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}
}
