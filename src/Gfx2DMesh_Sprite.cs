/*
 * Builds a unit-sized, pivot-relative mesh for a Gfx2DMesh from a Sprite. The mesh is either a
 * single quad or, when slicing is on and the sprite has borders, a 3x3 nine-slice grid, with
 * rotation, flips and optional aspect fitting applied. Update decides when to rebuild: every frame
 * in edit mode with liveUpdate, once when the mesh is missing, or when OnCheckChanges finds a
 * setting that differs from the Cache snapshot. In play mode a non-animated component disables
 * itself after its first Update. CreateMeshImpl chooses the geometry path, and each path fills the
 * inherited position, uv1, uv2 and index arrays. Methods that rebuild or recolour from outside
 * call UpdateCache afterwards so the same change is not rebuilt again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class Gfx2DMesh_Sprite : Gfx2DMesh
{
	[SerializeField] protected Sprite sprite;
	public bool slicedSprite;
	public bool borderInPixels; // if sliced, ignore border pixels into layout pixels
	public bool emptyCenter;
	public Vector2 sizeFactor = new Vector2( 1f, 1f);
	public Color color = Color.white;
	public RotateEnum rotation = RotateEnum.none;
	public bool flipVertical;
	public bool flipHorizontal;
	public bool keepAspectRatio;
	[Tooltip( "Specify how to align the mesh in a rect with different aspect ratio: (0, 0) = bottom-left -> (1, 1) = top-right")]
	public Vector2 anchor = new Vector2( .5f, .5f);
	[Range( -1f, 1f )] public float luminosity = 0f;
	[Range( -1f, 1f )] public float contrast = 0f;
	[Range( 0f, 1f )] public float grayScale = 0f;

	/// <summary>
	/// Snapshot of the watched settings, taken at the last detected change or explicit rebuild;
	/// OnCheckChanges compares the live fields against it.
	/// </summary>
	Cache m_cache = new Cache();
	
	float m_crtAspectRatio;
	/// <summary>
	/// When set, a playing component keeps running Update and rebuilds on changes; otherwise it
	/// disables itself after one Update in play mode.
	/// </summary>
	public bool isAnimated;
	/// <summary>
	/// Read only outside play mode, where it forces a rebuild on every frame.
	/// </summary>
	public bool liveUpdate;
	private void Start() {
	}

	public Sprite GetSprite() { return this.sprite; }
	
	/// <summary>
	/// The branches are exclusive and checked in order, so in edit mode liveUpdate takes precedence
	/// over the change check.
	/// </summary>
	private void Update()
	{
		if( !Application.isPlaying && this.liveUpdate)
		{
			CreateMesh();
		}
		else if( m_mesh == null && this.sprite != null && this.material != null)
		{
			// Sprites are compared by name here, so a missing mesh whose sprite has the same name
			// as the cached one is not built in this branch.
			if( m_cache.sprite == null || this.sprite.name != m_cache.sprite.name  )
			{
				CreateMesh();
				m_cache.sprite = this.sprite;
			}
		}
		else if( !Application.isPlaying || isAnimated)
		{
			if( OnCheckChanges())
			{
				CreateMesh();
			}
		}
		
		// Once disabled, Update stops running, so later changes reach the mesh only through
		// methods that call CreateMesh directly, such as SetSprite or OnReposition.
		if(Application.isPlaying && !isAnimated)
		{
			this.enabled = false;
		}
	}

	/// <summary>
	/// Falls back to 100x100 when no sprite is set; otherwise returns the sprite's rect size in
	/// texture pixels.
	/// </summary>
	public override Vector2 GetNativeSize()
	{
		return this.sprite == null ? Vector2.one * 100f : this.sprite.rect.size;
	}
	
	public override void RefreshColor()
	{
		SetColor( this.color );
	}

	/// <summary>
	/// Picks the empty, nine-slice or quad path. A border counts only when its vector length
	/// exceeds 0.001, so a sprite with all-zero borders gets the plain quad even when slicing is
	/// on.
	/// </summary>
	public override void CreateMeshImpl()
	{
		if( this.material == null)
		{
			// Without a material, the default one from Gfx2DMaskManager is used and the parent
			// chain is logged.
			this.material = Gfx2DMaskManager.Instance.defaultMaterial;
			Util.DumpParentChain(this.gameObject, "Mesh_Sprite.CreateMeshImpl<material == null> " + this.gameObject.name + " ");
		}
		
		this.m_crtAspectRatio = Rect2D.aspectRatio;

		if( this.sprite == null)
		{
			CreateEmptySprite();
			return;
		}

		Vector4 border = this.sprite.border;
		bool has_border = border.magnitude > 0.001f;
		
		if( this.slicedSprite && has_border)
		{
			Create9SlicesMesh();
		}
		else
		{
			CreateQuadMesh();
		}

		// The texture is rebound through Rect2D only when the material already has a texture whose
		// name differs from the sprite's.
		if( this.material.mainTexture != null && this.material.mainTexture.name != this.sprite.texture.name)
		{
			Rect2D.UpdateMaterial( this.sprite.texture );
		}
	}

	/// <summary>
	/// Uses the same one-quad layout as the quad path, but both uv channels cover the full 0..1
	/// range because there is no sprite rect to map.
	/// </summary>
	private void CreateEmptySprite()
	{
		int nQuadX = 1;
		int nQuadY = 1;

		int nVertices = (nQuadX + 1) * (nQuadY + 1);
		int nIndices = 6 * nQuadX * nQuadY;
		AllocVertices( nVertices, nIndices, this.color);

		// full uv: same as a emty rect
		this.m_uv1[0].Set( 0, 0 );
		this.m_uv1[1].Set( 1, 0 );
		this.m_uv1[2].Set( 1, 1 );
		this.m_uv1[3].Set( 0, 1 );
		this.m_uv2[0].Set( 0, 0 );
		this.m_uv2[1].Set( 1, 0 );
		this.m_uv2[2].Set( 1, 1 );
		this.m_uv2[3].Set( 0, 1 );

		// dx and dy are the offsets paired with each rotation; a flip mirrors the matching offset
		// (d becomes 1 - d) along with the matrix.
		float dx = 0.0f;
		float dy = 0.0f;
		bool flip = false;
		Matrix2x2 rotateMatrix = new Matrix2x2();
		switch(this.rotation)
		{
		case RotateEnum._90cw:
			rotateMatrix.SetRotate90();
			dy = 1f;
			break;
		case RotateEnum._90ccw:
			rotateMatrix.SetRotate270();
			dx = 1f;
			break;
		case RotateEnum._180:
			rotateMatrix.SetRotate180();
			dx = 1f;
			dy = 1f;
			break;
		}
		if( this.flipVertical)
		{
			rotateMatrix.FlipVertical();
			flip = !flip;
			
			dy = 1f - dy;
		}
		if( this.flipHorizontal)
		{
			rotateMatrix.FlipHorizontal();
			flip = !flip;
			dx = 1f - dx;
		}
		
		// only do rotation
		Vector2 temp = rotateMatrix * this.m_uv2[0];
		// Each corner is rotated from its 0..1 uv2 coordinate, shifted by dx and dy, then made
		// relative to the rect pivot.
		m_positions[0].Set(dx + temp.x - Rect2D.pivot.x, dy + temp.y - Rect2D.pivot.y, 0);
		temp = rotateMatrix * this.m_uv2[1];
		m_positions[1].Set(dx + temp.x - Rect2D.pivot.x, dy + temp.y - Rect2D.pivot.y, 0);
		temp = rotateMatrix * this.m_uv2[2];
		m_positions[2].Set(dx + temp.x - Rect2D.pivot.x, dy + temp.y - Rect2D.pivot.y, 0);
		temp = rotateMatrix * this.m_uv2[3];
		m_positions[3].Set(dx + temp.x - Rect2D.pivot.x, dy + temp.y - Rect2D.pivot.y, 0);


		// Two triangles, 0-2-1 and 0-3-2, cover the quad.
		this.m_idx[0] = 0;
		this.m_idx[1] = 2;
		this.m_idx[2] = 1;
		this.m_idx[3] = 0;
		this.m_idx[4] = 3;
		this.m_idx[5] = 2;

		this.m_color[0] = this.color;
		this.m_color[1] = this.color;
		this.m_color[2] = this.color;
		this.m_color[3] = this.color;
	}

	public void Show()
	{
		this.m_meshRenderer.enabled = true;
	}

	public void Hide()
	{
		m_meshRenderer.enabled = false;
	}

	/// <summary>
	/// Single-quad path. uv1 maps the corners to the sprite's rectangle inside its texture, and
	/// positions come from the unit square through the rotation and flip transform. Optional aspect
	/// fitting then shrinks one axis, and uv2 is recomputed from the final positions.
	/// </summary>
	private void CreateQuadMesh()
	{
		Gfx2DRect rc = Rect2D;
		float textureWidth = this.sprite.texture.width;
		float textureHeight = this.sprite.texture.height;
		Rect spriteRect = this.sprite.rect;

		int nQuadX = 1;
		int nQuadY = 1;
		
		int nVertices = (nQuadX + 1) * (nQuadY + 1);
		int nIndices = 6 * nQuadX * nQuadY;
		AllocVertices( nVertices, nIndices, this.color);

		// Example: a 64x32 rect at (128, 0) in a 256x256 texture gives u from 0.5 to 0.75 and v
		// from 0 to 0.125.
		m_uv1[0].Set( spriteRect.xMin / textureWidth, spriteRect.yMin / textureHeight );
		m_uv1[1].Set( spriteRect.xMax / textureWidth, spriteRect.yMin / textureHeight );
		m_uv1[2].Set( spriteRect.xMax / textureWidth, spriteRect.yMax / textureHeight );
		m_uv1[3].Set( spriteRect.xMin / textureWidth, spriteRect.yMax / textureHeight );

		m_uv2[0].Set( 0, 0 );
		m_uv2[1].Set( 1, 0 );
		m_uv2[2].Set( 1, 1 );
		m_uv2[3].Set( 0, 1 );

		float gridPerUV = 1f;
		float dx = 0.0f;
		float dy = 0.0f;
		// One flip mirrors the quad, which reverses the triangle winding; two flips cancel out,
		// hence the toggle.
		bool flip_normal = false;
		// Only quarter turns swap width and height, so the 180 case leaves this false.
		bool has_rotate = false;
		Matrix2x2 rotateMatrix = new Matrix2x2();
		switch(this.rotation)
		{
		case RotateEnum._90cw:
			rotateMatrix.SetRotate90();
			dy = 1f;
			has_rotate = true;
			break;
		case RotateEnum._90ccw:
			rotateMatrix.SetRotate270();
			dx = 1f;
			has_rotate = true;
			break;
		case RotateEnum._180:
			rotateMatrix.SetRotate180();
			dx = 1f;
			dy = 1f;
			break;
		}
		if( this.flipVertical)
		{
			rotateMatrix.FlipVertical();
			flip_normal = !flip_normal;
			
			dy = 1f - dy;
		}
		if( this.flipHorizontal)
		{
			rotateMatrix.FlipHorizontal();
			flip_normal = !flip_normal;
			dx = 1f - dx;
		}
		
		
		// only do rotation
		Vector2 temp = rotateMatrix * this.m_uv2[0];
		m_positions[0].Set(dx + temp.x - rc.pivot.x, dy + temp.y - rc.pivot.y, 0);
		temp = rotateMatrix * this.m_uv2[1];
		m_positions[1].Set(dx + temp.x - rc.pivot.x, dy + temp.y - rc.pivot.y, 0);
		temp = rotateMatrix * this.m_uv2[2];
		m_positions[2].Set(dx + temp.x - rc.pivot.x, dy + temp.y - rc.pivot.y, 0);
		temp = rotateMatrix * this.m_uv2[3];
		m_positions[3].Set(dx + temp.x - rc.pivot.x, dy + temp.y - rc.pivot.y, 0);

		// if keep aspect ratio, only adjust mesh geometry not uv
		if( this.keepAspectRatio)
		{
			Vector2 size = Rect2D.size;
			Vector2 sprite_size = spriteRect.size;

			// The sprite aspect is inverted for a quarter turn because the sprite then lies on its
			// side; the layout aspect is the rect's own width over height.
			float update_aspectRatio = has_rotate ? sprite_size.y / sprite_size.x : sprite_size.x / sprite_size.y;
			float layout_aspectRatio = size.x / size.y;
			
			Rect aabb = GetAABB2D();
			
			// The axis on which the sprite is relatively too small gets shrunk to fraction s, and
			// the leftover 1 - s is split by the anchor, dy2w below and up2h above. Example:
			// sprite aspect 2, layout aspect 1 and anchor.y 0.5 give s = 0.5 and 0.25 on each
			// side.
			if( update_aspectRatio > layout_aspectRatio)
			{
				float s = layout_aspectRatio / update_aspectRatio;
				float dy2w = (1f-s) * this.anchor.y;
				float up2h = 1f - s - dy2w;
				
				// The lerp parameter is the vertex's height above aabb.yMin, which is 0 for the
				// bottom edge and 1 for the top of the unit quad. Bottom corners therefore rise by
				// dy2w and top corners drop by up2h; Mathf.Lerp clamps the parameter to 0..1.
				m_positions[0].y += Mathf.Lerp( dy2w, -up2h, m_positions[0].y - aabb.yMin );
				m_positions[1].y += Mathf.Lerp( dy2w, -up2h, m_positions[1].y - aabb.yMin );
				m_positions[2].y += Mathf.Lerp( dy2w, -up2h, m_positions[2].y - aabb.yMin );
				m_positions[3].y += Mathf.Lerp( dy2w, -up2h, m_positions[3].y - aabb.yMin );
			}
			else
			{
				// Here the layout is wider than the sprite, so the same scheme runs horizontally,
				// with dx2w on the left and lf2v on the right, split by anchor.x.
				float s = update_aspectRatio / layout_aspectRatio;
				float dx2w = (1f-s) * this.anchor.x;
				float lf2v = 1f - s - dx2w;
				m_positions[0].x += Mathf.Lerp( dx2w, -lf2v, m_positions[0].x - aabb.xMin );
				m_positions[1].x += Mathf.Lerp( dx2w, -lf2v, m_positions[1].x - aabb.xMin );
				m_positions[2].x += Mathf.Lerp( dx2w, -lf2v, m_positions[2].x - aabb.xMin );
				m_positions[3].x += Mathf.Lerp( dx2w, -lf2v, m_positions[3].x - aabb.xMin );
			}
		}

		{
			// Runs after the aspect adjustment so that uv2 spans 0..1 over the geometry actually
			// drawn.
			Rect aabb = GetAABB2D();
			for( int i=0; i<nVertices; ++i)
			{
				// update uv0 base on mesh for uv movement mask
				m_uv2[i] = new Vector2( (m_positions[i].x - aabb.xMin) / aabb.width, (m_positions[i].y - aabb.yMin) / aabb.height);
			}
		}
		
		// Same triangles as the empty quad, except that the second and third index of each
		// triangle are swapped when a single flip reversed the winding.
		this.m_idx[0] = 0;
		this.m_idx[1] = flip_normal ? 1 : 2;
		this.m_idx[2] = flip_normal ? 2 : 1;
		this.m_idx[3] = 0;
		this.m_idx[4] = flip_normal ? 2 : 3;
		this.m_idx[5] = flip_normal ? 3 : 2;
	}

	/// <summary>
	/// Nine-slice path: builds a 4x4 vertex grid whose inner lines sit at the border positions, so
	/// the corners keep their proportion while the edges and centre stretch.
	/// </summary>
	private void Create9SlicesMesh()
	{
		Gfx2DRect rc = Rect2D;
		Vector4 border = this.sprite.border;
		Vector4 renderBorder = border;
		float textureWidth = this.sprite.texture.width;
		float textureHeight = this.sprite.texture.height;
		Rect spriteRect = this.sprite.rect;
		
		Vector2 spriteSize = spriteRect.size;

		// Borders are measured against the sprite size times sizeFactor by default; with
		// borderInPixels, the rect size is used instead and the borders are scaled by sizeFactor.
		Vector2 renderSize = Vector2.Scale( spriteSize, this.sizeFactor );
		if( this.borderInPixels)
		{
			renderSize = rc.size;
			renderBorder.Set( this.sprite.border.x * this.sizeFactor.x, this.sprite.border.y * this.sizeFactor.y, this.sprite.border.z * this.sizeFactor.x,  this.sprite.border.w * this.sizeFactor.y );
		}

		// 3 x 3
		int nQuadX = 3;
		int nQuadY = 3;
		
		int nVertices = (nQuadX + 1) * (nQuadY + 1);
		int nIndices = 6 * nQuadX * nQuadY;
		AllocVertices( nVertices, nIndices, this.color);

		// horizontal
		float[] displayCoordX = new float[4];
		float[] uvCoordX = new float[4];

		displayCoordX[0] = 0;
		uvCoordX[0] = spriteRect.xMin / textureWidth;
		// If both borders do not fit, the two inner lines meet at the ratio of the left border to
		// both borders, giving the centre column zero width. Example: borders of 20 and 20 in a
		// width of 100 give 0.2 and 0.8; in a width of 30, both lines land at 0.5.
		if( renderBorder.x + renderBorder.z > renderSize.x)
		{
			displayCoordX[1] = renderBorder.x / (renderBorder.x + renderBorder.z );
			displayCoordX[2] = renderBorder.x / (renderBorder.x + renderBorder.z );
		}
		else
		{
			displayCoordX[1] = renderBorder.x / renderSize.x;
			displayCoordX[2] = (renderSize.x - renderBorder.z) / renderSize.x;
		}
		
		// The UV lines use the unscaled sprite border in texture pixels, not renderBorder, so the
		// texture is always cut at its own border.
		uvCoordX[1] = (spriteRect.xMin + border.x)/ textureWidth;
		uvCoordX[2] = (spriteRect.xMax - border.z)/ textureWidth;
		
		displayCoordX[3] = 1.0f;
		uvCoordX[3] = spriteRect.xMax / textureWidth;
		
		// vertical
		float[] displayCoordY = new float[4];
		float[] uvCoordY = new float[4];
		displayCoordY[0] = 0;
		uvCoordY[0] = spriteRect.yMin / textureHeight;
		if( renderBorder.y + renderBorder.w > renderSize.y)
		{
			displayCoordY[1] = renderBorder.y / (renderBorder.y + renderBorder.w );
			displayCoordY[2] = renderBorder.y / (renderBorder.y + renderBorder.w );
		}
		else
		{
			displayCoordY[1] = renderBorder.y / renderSize.y;
			displayCoordY[2] = (renderSize.y - renderBorder.w) / renderSize.y;
		}
		uvCoordY[1] = (spriteRect.yMin + border.y) / textureHeight;
		uvCoordY[2] = (spriteRect.yMax - border.w) / textureHeight;
		
		displayCoordY[3] = 1.0f;
		uvCoordY[3] = spriteRect.yMax / textureHeight;
		
		float dx = 0.0f;
		float dy = 0.0f;
		bool flip_normal = false;
		Matrix2x2 rotateMatrix = new Matrix2x2();
		switch(this.rotation)
		{
		case RotateEnum._90cw:
			rotateMatrix.SetRotate90();
			dy = 1f;
			break;
		case RotateEnum._90ccw:
			rotateMatrix.SetRotate270();
			dx = 1f;
			break;
		case RotateEnum._180:
			rotateMatrix.SetRotate180();
			dx = 1f;
			dy = 1f;
			break;
		}
		if( this.flipVertical)
		{
			rotateMatrix.FlipVertical();
			flip_normal = !flip_normal;
			
			dy = 1f - dy;
		}
		if( this.flipHorizontal)
		{
			rotateMatrix.FlipHorizontal();
			flip_normal = !flip_normal;
			dx = 1f - dx;
		}
		
		// rotate
		int iVert = 0;
		for( int y=0; y<=nQuadY; ++y)
		{
			for( int x=0; x<=nQuadX; ++x)
			{
				// Row-major grid: vertex (x, y) is stored at y * 4 + x.
				iVert = y * (nQuadX+1) + x;
				Vector2 temp = rotateMatrix * new Vector2( displayCoordX[x], displayCoordY[y] );
		
				m_positions[iVert].Set(dx + temp.x - rc.pivot.x, dy + temp.y - rc.pivot.y, 0);
		
				// udpate correct uv for real sprite atlas.
				m_uv1[iVert].Set( uvCoordX[x], uvCoordY[y] );
			}
		}
		
		{
			Rect aabb = GetAABB2D();
			int nVeticles = (nQuadX+1) * (nQuadY+1);
			for( int i=0; i<nVeticles; ++i)
			{
				// update uv0 base on mesh for uv movement mask
				m_uv2[i] = new Vector2( (m_positions[i].x - aabb.xMin) / aabb.width, (m_positions[i].y - aabb.yMin) / aabb.height);
			}
		}
		
		iVert = 0;
		// Each of the nine cells writes two triangles into the next six slots; with emptyCenter,
		// the middle cell is skipped and adds nothing.
		for (int y = 0; y<nQuadY; ++y)
		{
			for (int x = 0; x<nQuadX; ++x)
			{
				// empty middle
				if( y == 1 && x == 1 && this.emptyCenter)
				{
					continue;
				}
				
				// The triangles are (x,y), (x,y+1), (x+1,y+1) and (x,y), (x+1,y+1), (x+1,y); a
				// single flip swaps the second and third vertex of each to undo the mirrored
				// winding.
				m_idx[iVert]     = y * (nQuadX+1) + x;
				m_idx[iVert + (flip_normal ? 2 : 1)] = (y + 1) * (nQuadX+1) + x;
				m_idx[iVert + (flip_normal ? 1 : 2)] = (y + 1) * (nQuadX+1) + (x + 1);
				m_idx[iVert +3] = y * (nQuadX+1) + x;
				m_idx[iVert + (flip_normal ? 5 : 4)] = (y + 1) * (nQuadX+1) + (x + 1);
				m_idx[iVert + (flip_normal ? 4 : 5)] =  y * (nQuadX+1) + (x + 1);
				iVert += 6;
			}
		}
	}
	
		/// <summary>
		/// Copy of the fields that OnCheckChanges watches, filled by UpdateCache.
		/// </summary>
		private class Cache
		{
			public Sprite sprite;
			public bool slicedSprite;
			public bool emptyCenter;
			public Vector2 sizeFactor = new Vector2( 1f, 1f);
			public Color color = Color.white;
			
			public RotateEnum rotation = RotateEnum.none;
			public bool flipVertical;
			public bool flipHorizontal;
			public bool keepAspectRatio;
			public Vector2 anchor = new Vector2( .5f, .5f);
		}
		
		private void UpdateCache()
		{
			m_cache.sprite = this.sprite;
			m_cache.slicedSprite = this.slicedSprite;
			m_cache.emptyCenter = this.emptyCenter;
			m_cache.sizeFactor = new Vector2( this.sizeFactor.x, this.sizeFactor.y);
			m_cache.color = this.color;
			m_cache.rotation = this.rotation;
			m_cache.flipVertical = this.flipVertical;
			m_cache.flipHorizontal = this.flipHorizontal;
			m_cache.keepAspectRatio = this.keepAspectRatio;
			m_cache.anchor = new Vector2( this.anchor.x, this.anchor.y);
		}
	
		/// <summary>
		/// Returns true when the base reports a change or any watched field differs from the
		/// snapshot. In the second case the snapshot is refreshed before returning, so each change
		/// is reported only once.
		/// </summary>
		public override bool OnCheckChanges()
		{
			if( base.OnCheckChanges())
			{
				return true;
			}
			
			// Reference comparison, so assigning a different sprite object counts as a change even
			// when the names match.
			if(!System.Object.ReferenceEquals( this.sprite, m_cache.sprite))
			{
				UpdateCache();
				return true;
			}
			if( this.slicedSprite != m_cache.slicedSprite || this.emptyCenter != m_cache.emptyCenter)
			{
				UpdateCache();
				return true;
			}
			if( this.sizeFactor.x != m_cache.sizeFactor.x || this.sizeFactor.y != m_cache.sizeFactor.y)
			{
				UpdateCache();
				return true;
			}
			if( this.color != m_cache.color || this.rotation != m_cache.rotation || this.flipHorizontal != m_cache.flipHorizontal || this.flipVertical != m_cache.flipVertical || this.keepAspectRatio != m_cache.keepAspectRatio)
			{
				UpdateCache();
				return true;
			}
			if( this.sizeFactor.x != m_cache.sizeFactor.x || this.sizeFactor.y != m_cache.sizeFactor.y)
			{
				UpdateCache();
				return true;
			}
			// The anchor is compared with Gfx2DRect.FloatEqual rather than exact equality.
			if( !Gfx2DRect.FloatEqual( this.anchor.x, m_cache.anchor.x) || !Gfx2DRect.FloatEqual( this.anchor.y, m_cache.anchor.y))
			{
				UpdateCache();
				return true;
			}
			
			return false;
		}
	
		/// <summary>
		/// The snapshot is refreshed after the rebuild so the next OnCheckChanges does not rebuild
		/// again for the same state.
		/// </summary>
		public override void OnReposition()
		{
			base.OnReposition();
			CreateMesh();
			
			UpdateCache();
		}
	
	/// <summary>
	/// A null sprite is logged but still assigned, and the rebuild then takes the empty-sprite
	/// path.
	/// </summary>
	public void SetSprite( Sprite _sprite)
	{
		if( _sprite == null)
		{
			Util.DumpParentChain(gameObject, "Mesh_Sprite.SetSprite(null)");
		}
		this.sprite = _sprite;
		CreateMesh();
		
		UpdateCache();
	}

	/// <summary>
	/// Storing and snapshotting the colour keeps OnCheckChanges from treating it as a change that
	/// needs a full rebuild.
	/// </summary>
	public override void SetColor( Color _color)
	{
		base.SetColor( _color );
		this.color = _color;
		
		UpdateCache();
	}

	public override void PostCreate ()
	{
		base.PostCreate ();
		SetColor( this.color );
		SetColorMagnifier();
	}
	
	/// <summary>
	/// Packs luminosity, grayScale and contrast into x, y and z of uv channel 3, the same value for
	/// every vertex. It needs m_positions and m_mesh to exist, which is why PostCreate calls it.
	/// </summary>
	public void SetColorMagnifier()
	{
		int nVertices = this.m_positions.Length;
		Vector4 v = new Vector4( this.luminosity, this.grayScale, this.contrast, 0f);
		List<Vector4> uv3 = new List<Vector4>();
		for( int i=0; i<nVertices; ++i)
		{
			uv3.Add( v );
		}
		this.m_mesh.SetUVs( 3, uv3 );
	}

	/// <summary>
	/// A sliced mesh always rebuilds because its border layout depends on the rect size; a plain
	/// quad with keepAspectRatio rebuilds only when its displayed shape no longer matches the
	/// sprite's aspect.
	/// </summary>
	public override void OnRefresh()
	{
		if( m_mesh == null || this.slicedSprite)
		{
			CreateMesh();
		}
		else if( this.keepAspectRatio)
		{
			if( this.sprite == null)
			{
				Util.DumpParentChain(gameObject, "Mesh_sprite.OnRefresh<sprite == null>");
			}
			Vector2 s = Rect2D.size;
			Vector2 ts = this.sprite == null ? Vector2.one : this.sprite.rect.size;
			
			Vector3 ms = m_mesh.bounds.size;
			
			// ns and nt are the mesh bounds scaled by the rect size, and cross-multiplying avoids
			// a division. Example: bounds of 0.5 x 1 in a 200x100 rect give 100 and 100, which
			// matches a 64x64 sprite, so no rebuild happens.
			float ns = ms.x * s.x;
			float nt = ms.y * s.y;
			
			if( Mathf.Abs( ns * ts.y - nt * ts.x) > .1f)
			{
				CreateMesh();
			}
		}
	}

		/// <summary>
		/// A RenderTexture on the material takes precedence over the sprite texture; with neither,
		/// null is returned.
		/// </summary>
		public override Texture GetCurrentTexture()
		{
			if( this.material != null && this.material.HasProperty("_MainTex") && (this.material.mainTexture is RenderTexture))
				return material.mainTexture;
			return this.sprite != null ? this.sprite.texture : null;
		}

	/// <summary>
	/// Width over height of the sprite rect, or 1 when there is no sprite.
	/// </summary>
	public override float GetAspectRatio()
	{
		Vector2 s = this.sprite == null ? Vector2.one : this.sprite.rect.size;
		return s.x / s.y;
	}
}
