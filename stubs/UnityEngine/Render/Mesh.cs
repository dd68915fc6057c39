// Stand-in for UnityEngine.Mesh: keeps vertex positions, colours, UV channels and triangles, validated as Unity does, and
// computes its bounds; nothing is uploaded or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		[SerializeField] Vector3[] m_Vertices = new Vector3[0];
		[SerializeField] Color[] m_Colors;
		[SerializeField] Vector4[][] m_UVs = new Vector4[8][];
		[SerializeField] int[] m_Triangles = new int[0];
		[SerializeField] Bounds m_Bounds;

		public Mesh() { }

		public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

		// Getters return copies, as Unity's do; a channel that was never set reads as an empty array.
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				int n = value == null ? 0 : value.Length;
				foreach (int i in m_Triangles)
					if (i >= n) { Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array."); return; }
				if (n != m_Vertices.Length)
				{
					// Other channels follow the new vertex count, as Unity resizes the vertex buffer.
					if (m_Colors != null) Array.Resize(ref m_Colors, n);
					for (int c = 0; c < m_UVs.Length; c++)
						if (m_UVs[c] != null) Array.Resize(ref m_UVs[c], n);
				}
				m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
			}
		}

		public Color[] colors { get { return Get(m_Colors); } set { Set(ref m_Colors, value, "colors"); } }
		public Vector2[] uv { get { return GetUV(0); } set { SetUV(0, value, "uv"); } }
		public Vector2[] uv2 { get { return GetUV(1); } set { SetUV(1, value, "uv2"); } }
		public Vector2[] uv4 { get { return GetUV(3); } set { SetUV(3, value, "uv4"); } }

		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			set
			{
				int[] t = value ?? new int[0];
				if (t.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
				foreach (int i in t)
					if (i < 0 || i >= m_Vertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
				m_Triangles = (int[])t.Clone();
			}
		}

		public void SetUVs(int channel, List<Vector4> uvs) { Set(ref m_UVs[channel], uvs == null ? null : uvs.ToArray(), "uv" + (channel + 1)); }

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { m_Bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices)
				b.Encapsulate(v);
			m_Bounds = b;
		}

		// A copy of this mesh (used when a MeshFilter hands out its own mesh).
		internal Mesh Copy()
		{
			Mesh m = new Mesh();
			m.name = name;
			m.m_Vertices = (Vector3[])m_Vertices.Clone();
			m.m_Colors = m_Colors == null ? null : (Color[])m_Colors.Clone();
			for (int c = 0; c < m_UVs.Length; c++)
				m.m_UVs[c] = m_UVs[c] == null ? null : (Vector4[])m_UVs[c].Clone();
			m.m_Triangles = (int[])m_Triangles.Clone();
			m.m_Bounds = m_Bounds;
			return m;
		}

		static T[] Get<T>(T[] channel) { return channel == null ? new T[0] : (T[])channel.Clone(); }

		// An empty or null array clears the channel; one whose length differs from the vertex count is refused with an error.
		void Set<T>(ref T[] channel, T[] value, string what)
		{
			if (value == null || value.Length == 0) { channel = null; return; }
			if (value.Length != m_Vertices.Length) { Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array."); return; }
			channel = (T[])value.Clone();
		}

		Vector2[] GetUV(int channel)
		{
			Vector4[] c = m_UVs[channel];
			if (c == null) return new Vector2[0];
			Vector2[] r = new Vector2[c.Length];
			for (int i = 0; i < c.Length; i++) r[i] = new Vector2(c[i].x, c[i].y);
			return r;
		}

		void SetUV(int channel, Vector2[] value, string what)
		{
			Vector4[] c = null;
			if (value != null)
			{
				c = new Vector4[value.Length];
				for (int i = 0; i < value.Length; i++) c[i] = new Vector4(value[i].x, value[i].y, 0f, 0f);
			}
			Set(ref m_UVs[channel], c, what);
		}
	}
}
