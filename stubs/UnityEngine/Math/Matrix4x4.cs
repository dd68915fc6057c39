// Stand-in for UnityEngine.Matrix4x4: 4x4 transform matrix (column vectors, mRowCol fields as Unity).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		// Translation * rotation * scale.
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 r = q * new Vector3(s.x, 0f, 0f), u = q * new Vector3(0f, s.y, 0f), f = q * new Vector3(0f, 0f, s.z);
			Matrix4x4 m = default;
			m.m00 = r.x; m.m10 = r.y; m.m20 = r.z;
			m.m01 = u.x; m.m11 = u.y; m.m21 = u.z;
			m.m02 = f.x; m.m12 = f.y; m.m22 = f.z;
			m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z; m.m33 = 1f;
			return m;
		}

		// Transforms a direction (no translation).
		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(
				m00 * v.x + m01 * v.y + m02 * v.z,
				m10 * v.x + m11 * v.y + m12 * v.z,
				m20 * v.x + m21 * v.y + m22 * v.z);
		}
	}
}
