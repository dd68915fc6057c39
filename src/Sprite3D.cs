using UnityEngine;

/// <summary>
/// Draws a sprite on a 3D plane: a unit quad in the XY plane, offset by pivot, that the transform
/// places and scales. The material is the shared Sprite3D variant for the sprite's texture.
/// </summary>
[ExecuteInEditMode, RequireComponent(typeof(MeshFilter)), RequireComponent(typeof(MeshRenderer))]
public class Sprite3D : MonoBehaviour
{
	[SerializeField]
	Sprite m_sprite;
	public Color color = Color.white;
	/// <summary>
	/// Pivot of the quad in normalized coordinates.
	/// </summary>
	public Vector2 pivot = new Vector2(.5f, .5f);
	/// <summary>
	/// Optionally an alternate material; Gfx2DMaskManager's default Sprite3D material otherwise.
	/// </summary>
	public Material material;

	MeshFilter m_meshFilter;
	MeshRenderer m_meshRenderer;
	Mesh m_mesh;
	Color[] m_color = new Color[4];

	public Sprite sprite
	{
		get { return m_sprite; }
		set
		{
			m_sprite = value;
			CreateMesh();
		}
	}

	void Start()
	{
		if (m_mesh == null)
		{
			CreateMesh();
		}
	}

	public void CreateMesh()
	{
		if (m_meshFilter == null)
		{
			m_meshFilter = GetComponent<MeshFilter>();
			if (m_meshFilter == null)
			{
				m_meshFilter = gameObject.AddComponent<MeshFilter>();
			}
		}
		if (m_meshRenderer == null)
		{
			m_meshRenderer = GetComponent<MeshRenderer>();
			if (m_meshRenderer == null)
			{
				m_meshRenderer = gameObject.AddComponent<MeshRenderer>();
			}
		}
		if (m_mesh == null)
		{
			m_mesh = new Mesh();
		}

		Rect uvRect = Gfx2DMesh.GetSpriteRect(m_sprite);
		m_mesh.triangles = null;
		m_mesh.vertices = new Vector3[] {
			new Vector3(-pivot.x, -pivot.y, 0), new Vector3(1f - pivot.x, -pivot.y, 0),
			new Vector3(1f - pivot.x, 1f - pivot.y, 0), new Vector3(-pivot.x, 1f - pivot.y, 0) };
		m_mesh.uv = new Vector2[] {
			new Vector2(uvRect.xMin, uvRect.yMin), new Vector2(uvRect.xMax, uvRect.yMin),
			new Vector2(uvRect.xMax, uvRect.yMax), new Vector2(uvRect.xMin, uvRect.yMax) };
		for (int i = 0; i < 4; ++i)
		{
			m_color[i] = color;
		}
		m_mesh.colors = m_color;
		m_mesh.triangles = new int[] { 0, 2, 1, 0, 3, 2 };
		m_mesh.RecalculateBounds();
		m_meshFilter.mesh = m_mesh;

		// Without a manager, a material or a sprite the renderer keeps its material.
		Material baseMtl = material;
		if (baseMtl == null && Gfx2DMaskManager.Instance != null)
		{
			baseMtl = Gfx2DMaskManager.Instance.defaultSprite3DMaterial;
		}
		Material mtl = (baseMtl == null || m_sprite == null) ? null : Gfx2DMaskManager.GetSprite3DMaterialVariant(baseMtl, m_sprite.texture);
		if (mtl != null)
		{
			m_meshRenderer.sharedMaterial = mtl;
		}
	}

	public void SetAlpha(float fAlpha)
	{
		color.a = fAlpha;
		if (m_mesh == null)
		{
			CreateMesh();
			return;
		}
		for (int i = 0; i < 4; ++i)
		{
			m_color[i].a = fAlpha;
		}
		m_mesh.colors = m_color;
	}
}
