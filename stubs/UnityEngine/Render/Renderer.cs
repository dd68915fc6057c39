// Stand-in for UnityEngine.Renderer and its kinds (MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, LineRenderer) and MeshFilter:
// they hold their materials, mesh or sprite and settings; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		[SerializeField] bool m_ReceiveShadows = true;
		[SerializeField] ShadowCastingMode m_CastShadows = ShadowCastingMode.On;
		[SerializeField] LightProbeUsage m_LightProbeUsage = LightProbeUsage.BlendProbes;
		// Materials this renderer instantiated itself (Renderer.material / materials), which it then edits in place; a clone owns none.
		[NonSerialized] readonly HashSet<Material> m_Instances = new HashSet<Material>();

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }
		public ShadowCastingMode shadowCastingMode { get { return m_CastShadows; } set { m_CastShadows = value; } }
		public LightProbeUsage lightProbeUsage { get { return m_LightProbeUsage; } set { m_LightProbeUsage = value; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// As Unity: the first access copies the shared material into an instance owned by this renderer.
		public Material material
		{
			get { return m_Materials.Length > 0 ? Instance(0) : null; }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[m_Materials.Length];
				for (int i = 0; i < result.Length; i++)
					result[i] = Instance(i);
				return result;
			}
			set { sharedMaterials = value; }
		}

		Material Instance(int index)
		{
			Material m = m_Materials[index];
			if (m == null || m_Instances.Contains(m))
				return m;
			Material copy = new Material(m);
			copy.name = m.name + " (Instance)";
			m_Instances.Add(copy);
			return m_Materials[index] = copy;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_Sprite;
		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
	}

	public class LineRenderer : Renderer { }

	public class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		[NonSerialized] Mesh m_Owned;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

		// As Unity: reading gives a mesh this filter owns (a new one, or a copy of the shared one on first access).
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null || !ReferenceEquals(m_Mesh, m_Owned))
					m_Mesh = m_Owned = m_Mesh == null ? new Mesh() : m_Mesh.Copy();
				return m_Mesh;
			}
			set { m_Mesh = m_Owned = value; }
		}
	}
}
