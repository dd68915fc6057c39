using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprite mesh filled as a pie slice from startAngle to endAngle, in degrees counter-clockwise
/// from the right, around the rect's centre. The slice covers the whole rect, corners included,
/// as a radial fill does.
/// </summary>
[ExecuteInEditMode]
public class Gfx2DMesh_SpritePie : Gfx2DMesh_Sprite
{
	public float startAngle = 90f;
	public float endAngle = 450f;

	/// <summary>
	/// Point where the ray from the centre at this angle leaves the unit rect.
	/// </summary>
	static Vector2 GetEdgePoint(float angle)
	{
		float dx = Mathf.Cos(angle * Mathf.Deg2Rad);
		float dy = Mathf.Sin(angle * Mathf.Deg2Rad);
		float t = 0.5f / Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy));
		return new Vector2(0.5f + dx * t, 0.5f + dy * t);
	}

	public override void CreateMeshImpl()
	{
		if (this.material == null)
		{
			this.material = Gfx2DMaskManager.Instance.defaultMaterial;
		}

		// The slice is cut at each corner it passes, so every triangle has its outer edge on one
		// side of the rect.
		float fromAngle = Mathf.Min(this.startAngle, this.endAngle);
		float toAngle = fromAngle + Mathf.Min(Mathf.Abs(this.endAngle - this.startAngle), 360f);
		List<float> angles = new List<float>();
		angles.Add(fromAngle);
		for (float corner = Mathf.Floor((fromAngle - 45f) / 90f) * 90f + 45f; corner < toAngle; corner += 90f)
		{
			if (corner > fromAngle)
			{
				angles.Add(corner);
			}
		}
		angles.Add(toAngle);

		int nTriangles = toAngle > fromAngle ? angles.Count - 1 : 0;
		int nVertices = nTriangles > 0 ? angles.Count + 1 : 0;
		AllocVertices(nVertices, nTriangles * 3, this.color);

		Rect uvRect = GetSpriteRect(this.sprite);
		Vector2 pivot = Rect2D.pivot;
		for (int i = 0; i < nVertices; ++i)
		{
			// Vertex 0 is the centre, the others run along the rect's border.
			Vector2 p = i == 0 ? new Vector2(0.5f, 0.5f) : GetEdgePoint(angles[i - 1]);
			m_positions[i].Set(p.x - pivot.x, p.y - pivot.y, 0);
			m_uv1[i].Set(uvRect.xMin + p.x * uvRect.width, uvRect.yMin + p.y * uvRect.height);
			m_uv2[i] = p;
		}

		for (int i = 0; i < nTriangles; ++i)
		{
			// Clockwise on screen, as the sprite quads
			m_idx[i*3 + 0] = 0;
			m_idx[i*3 + 1] = i + 2;
			m_idx[i*3 + 2] = i + 1;
		}

		if (this.sprite != null && this.material.mainTexture != null && this.material.mainTexture.name != this.sprite.texture.name)
		{
			Rect2D.UpdateMaterial(this.sprite.texture);
		}
	}
}
