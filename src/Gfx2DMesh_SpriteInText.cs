/*
 * Holds a mesh of independent textured quads whose positions and uvs are set by the caller.
 * Callers run ResetMesh, then ResizeStreams with four vertices and six indices per quad, then
 * AddQuad for each quad index, before the base mesh build runs. PostCreate sets uv4 to (1, 0) on
 * every vertex, and OnDestroy releases the mesh.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class Gfx2DMesh_SpriteInText : Gfx2DMesh
{
	public Sprite sprite;

	/// <summary>
	/// Destroy defers removal in play mode, while edit mode needs DestroyImmediate. The streams are
	/// cleared so that ResizeStreams reallocates them.
	/// </summary>
	public void ResetMesh()
	{
		if( this.m_mesh != null)
		{
			if( Application.isPlaying )
			{
				Object.Destroy( this.m_mesh );
			}
			else
			{
				Object.DestroyImmediate( this.m_mesh );
			}
		}
		m_positions = null;
		m_uv1 = null;
		m_idx = null;
		m_mesh = new Mesh();
	}

	/// <summary>
	/// Quad iQuad owns vertices iQuad*4 to iQuad*4+3 and index slots iQuad*6 to iQuad*6+5, so it
	/// must lie below the counts given to ResizeStreams. UVs come from the sprite's textureRect
	/// normalised by the texture size.
	/// </summary>
	public void AddQuad( int iQuad, float xMin, float xMax, float yMin, float yMax, Sprite sprite)
	{
		Rect rcSprite = sprite.textureRect;
		Texture2D tex = sprite.texture;
		Vector2 bl = new Vector2(rcSprite.xMin / tex.width, rcSprite.yMin / tex.height);
		Vector2 br = new Vector2(rcSprite.xMax / tex.width, rcSprite.yMin / tex.height);
		Vector2 tl = new Vector2(rcSprite.xMin / tex.width, rcSprite.yMax / tex.height);
		Vector2 tr = new Vector2(rcSprite.xMax / tex.width, rcSprite.yMax / tex.height);
		
		int iVert = iQuad * 4;
		
		// Corners run bottom-left, bottom-right, top-right, top-left, which matches the 0-2-1 and
		// 0-3-2 triangles below.
		m_positions[iVert+0].Set( xMin, yMin, 0);
		m_positions[iVert+1].Set( xMax, yMin, 0);
		m_positions[iVert+2].Set( xMax, yMax, 0);
		m_positions[iVert+3].Set( xMin, yMax, 0);
		m_uv1[iVert+0] = bl;
		m_uv1[iVert+1] = br;
		m_uv1[iVert+2] = tr;
		m_uv1[iVert+3] = tl;

		m_idx[iQuad*6 + 0] = iVert;
		m_idx[iQuad*6 + 1] = iVert + 2;
		m_idx[iQuad*6 + 2] = iVert + 1;
		m_idx[iQuad*6 + 3] = iVert;
		m_idx[iQuad*6 + 4] = iVert + 3;
		m_idx[iQuad*6 + 5] = iVert + 2;
	}

	/// <summary>
	/// Same layout as the sprite overload, but the four corner uvs are passed in directly.
	/// </summary>
	public void AddQuad( int iQuad, float xMin, float xMax, float yMin, float yMax, Vector2 uvBottomLeft, Vector2 uvBottomRight, Vector2 uvTopLeft, Vector2 uvTopRight)
	{
		int iVert = iQuad * 4;
		
		m_positions[iVert+0].Set( xMin, yMin, 0);
		m_positions[iVert+1].Set( xMax, yMin, 0);
		m_positions[iVert+2].Set( xMax, yMax, 0);
		m_positions[iVert+3].Set( xMin, yMax, 0);
		m_uv1[iVert+0] = uvBottomLeft;
		m_uv1[iVert+1] = uvBottomRight;
		m_uv1[iVert+2] = uvTopRight;
		m_uv1[iVert+3] = uvTopLeft;

		m_idx[iQuad*6 + 0] = iVert;
		m_idx[iQuad*6 + 1] = iVert + 2;
		m_idx[iQuad*6 + 2] = iVert + 1;
		m_idx[iQuad*6 + 3] = iVert;
		m_idx[iQuad*6 + 4] = iVert + 3;
		m_idx[iQuad*6 + 5] = iVert + 2;
	}

	/// <summary>
	/// Arrays are kept when their length already matches, so old contents remain until AddQuad
	/// overwrites them.
	/// </summary>
	public void ResizeStreams( int nVertices, int nIndices)
	{
		if( m_positions == null || m_positions.Length != nVertices)
		{
			m_positions = new Vector3[nVertices];
		}
		if( m_uv1 == null || m_uv1.Length != nVertices)
		{
			m_uv1 = new Vector2[nVertices];
		}
		if(m_idx == null || m_idx.Length != nIndices)
		{
			m_idx = new int[nIndices];
		}
	}

	public override void CreateMeshImpl()
	{
		// m_color is cleared before the base build; ResizeStreams never allocates it.
		m_color = null;
		base.CreateMeshImpl ();
		// The texture is rebound when there is no material, or when the material's texture name
		// differs from the sprite's.
		if( this.material == null || this.material.mainTexture != null && this.material.mainTexture.name != this.sprite.texture.name)
		{
			Rect2D.UpdateMaterial( this.sprite.texture );
		}
	}

	public override void PostCreate ()
	{
		if( m_positions != null)
		{
			int nVertices = m_positions.Length;
			Vector2[] uv3 = new Vector2[nVertices];
			for( int i=0; i<nVertices; ++i)
			{
				uv3[i].Set( 1, 0); // mark as different atlas?
			}
			this.m_mesh.uv4 = uv3;
		}
		base.PostCreate ();
	}

	void OnDestroy()
	{
		if( this.m_mesh != null)
		{
			if( Application.isPlaying )
			{
				Object.Destroy( this.m_mesh );
			}
			else
			{
				Object.DestroyImmediate( this.m_mesh );
			}
			this.m_mesh = null;
		}
	}
}
