/*
 * Builds and maintains a Unity Mesh for a GameObject that also carries a Gfx2DRect. CreateMesh
 * finds or adds a MeshRenderer and MeshFilter and creates the Mesh if needed. It then calls the
 * virtual CreateMeshImpl, where subclasses fill the cached vertex, UV, color and index arrays,
 * often through AllocVertices. Finally it copies those arrays into the mesh and calls PostCreate.
 * The cached arrays stay as shared state that the color setters and GetAABB2D read later. Material
 * changes are found by reference comparison against the last seen material and passed on through
 * Rect2D.UpdateMaterial.
 */
using UnityEngine;

[RequireComponent(typeof(Gfx2DRect))]
[ExecuteInEditMode]
public class Gfx2DMesh : Gfx2DComponent
{
    //-----------------------------
    #region Helper
    
    public enum RotateEnum
    {
    	_none = 0,
    	/// <summary>
    	/// none is an alias, so _none and none are the same value 0 and compare equal.
    	/// </summary>
    	none = _none,
    	_90cw = 1,
    	_180  = 2,
    	_90ccw = 3
    };
    
    #endregion
    
    //-----------------------------
    #region Params
    
    public Material material;

    #endregion
    
    //-----------------------------
    #region Mesh

    Material m_oldMaterial = null;
    protected MeshFilter m_meshFilter;
    protected MeshRenderer m_meshRenderer;
    protected Mesh m_mesh;

    /// <summary>
    /// These caches are filled by CreateMeshImpl overrides and copied into m_mesh by CreateMesh;
    /// m_positions staying null means there is no geometry, and CreateMesh stops before touching
    /// the mesh.
    /// </summary>
    protected Vector3[] m_positions = null;
    protected Vector2[] m_uv1 = null;
    protected Vector2[] m_uv2 = null;
    protected Color[] m_color = null;
    protected int[] m_idx = null;
    #endregion

    //-----------------------------
    #region Properties
    
    public Mesh GetUnityMesh 
    {
    	get
    	{
    		return m_mesh;

    	}
    }
    
    #endregion
    
    //-----------------------------
    #region Functions
    
	public virtual Vector2 GetNativeSize()
	{
		return Vector2.one;
	}

    void Start()
    {
		CreateIfNecessary();
	}
	
    public void CreateIfNecessary()
    {
        if (m_mesh == null)
        {
            // Mesh creation is left to Rect2D.RefreshLayout here rather than calling CreateMesh
            // directly.
            Rect2D.RefreshLayout();
        }        	
    }

    /// <summary>
    /// Each vertex array is reused when its length already equals nVtx and reallocated otherwise,
    /// so reused arrays still hold the previous positions and UVs for the caller to overwrite.
    /// Calling with (4, 6) and then (8, 6) reallocates the four vertex arrays but keeps m_idx.
    /// Every vertex color is reset to color on every call.
    /// </summary>
    protected void AllocVertices(int nVtx, int nIdx,  Color color)
    {
        if (m_positions != null && m_positions.Length == nVtx)
        {
        }
        else
        {
            m_positions = new Vector3[nVtx];
        }
        
        if (m_uv1 != null && m_uv1.Length == nVtx)
        {
        }
        else
        {
            m_uv1 = new Vector2[nVtx];
        }
        if (m_uv2 != null && m_uv2.Length == nVtx)
        {
        }
        else
        {
            m_uv2 = new Vector2[nVtx];
        }
        
        if (m_color != null && m_color.Length == nVtx)
        {
        }
        else
        {
            m_color = new Color[nVtx];
        }
        
        for (int i = 0; i < nVtx; ++i)
            m_color[i] = color;

        if (m_idx == null || nIdx != m_idx.Length)
        {
            m_idx = new int[nIdx];
        }
    }

    /// <summary>
    /// Converts the sprite's pixel rect into 0..1 texture space; a null sprite gives the whole
    /// texture (0,0,1,1). For example, a rect spanning x 64..128 and y 0..32 in a 256x128 texture
    /// becomes xMin 0.25, xMax 0.5, yMin 0, yMax 0.25.
    /// </summary>
    public static Rect GetSpriteRect(Sprite sprite)
    {
        if (sprite == null)
            return new Rect(0,0,1,1);
        Rect rect = sprite.rect;
        rect.xMin /= sprite.texture.width;
        rect.xMax /= sprite.texture.width;
        rect.yMin /= sprite.texture.height;
        rect.yMax /= sprite.texture.height;
        return rect;
    }


    public void CreateMesh()
    {
        if (m_meshRenderer == null)
        {
            m_meshRenderer = GetComponent<MeshRenderer>();
            if (m_meshRenderer == null)
            {
            	m_meshRenderer = gameObject.AddComponent<MeshRenderer>();
            }
        }
        
        if (m_meshFilter == null)
        {
            m_meshFilter = GetComponent<MeshFilter>();
            if (m_meshFilter == null)
            {
            	m_meshFilter = gameObject.AddComponent<MeshFilter>();
            }
        }

        if (m_mesh == null)
        {
            m_mesh = new Mesh();
        }
        
        CreateMeshImpl();

        if (m_positions == null)
            return;
        
        // Indices are cleared before new vertices are assigned, because Unity rejects a vertex
        // array smaller than what the existing triangles reference.
        m_mesh.triangles = null;
        m_mesh.vertices = m_positions;
        m_mesh.uv = m_uv1;
        m_mesh.uv2 = m_uv2;
        
        // A color array whose length does not match the vertex count is skipped, so the mesh keeps
        // its previous colors.
        if (m_color == null || m_color.Length == m_positions.Length)
        {
        	m_mesh.colors = m_color;
        }
        
        m_mesh.triangles = m_idx;
        
        m_meshFilter.mesh = m_mesh;
        // Bounds are recalculated only after all vertex data is in place, so culling uses the new
        // geometry.
        m_mesh.RecalculateBounds();
        
        m_meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        m_meshRenderer.receiveShadows = false;
        m_meshRenderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        
        PostCreate();
    }

    public virtual Color[] GetColorChannels()
    {
        return m_mesh.colors;
    }

	//--------------------------------------------------------------------
    // do the actual work
    public virtual void CreateMeshImpl()
    {
    
    }

    public virtual void RefreshColor()
    {

    }

    // basic layout behavior 

    public virtual bool OnCheckChanges()
    {
    	// Reference comparison means that reassigning the same material reports no change. A new
    	// material reports true only once, because m_oldMaterial is updated immediately.
    	if (!object.ReferenceEquals(m_oldMaterial, material))
    	{
    		m_oldMaterial = material;
    		
    		if (Rect2D != null)
    			Rect2D.UpdateMaterial();
    		
    		return true;
    	}
    	return false;
    }
    
    public void SetMaterial(Material mtl)
    {
    	// Setting m_oldMaterial as well keeps the next OnCheckChanges from seeing a change and
    	// updating the material a second time.
    	m_oldMaterial = mtl;
    	material = mtl;
    	Rect2D.UpdateMaterial();
    }
    
    public virtual void OnReposition()
    {
    }
    
    //-----------------------------
    // query component features
    public Rect GetAABB2D()
    {
        // The box is taken over x and y of the cached local positions, and z is ignored. For
        // example, (0,0), (2,-1) and (1,3) give left 0, right 2, bottom -1 and top 3. An empty
        // array gives a zero rect.
        int vCount = m_positions.Length;
        
        if (vCount == 0)
        {
            return Rect.MinMaxRect(0, 0, 0, 0);
        }
        else
        {
            float left = m_positions[0].x;
            float right = m_positions[0].x;
            float bottom = m_positions[0].y;
            float top = m_positions[0].y;
            for (int i=1;i<vCount;++i)
            {
                left = Mathf.Min(left, m_positions[i].x);
                right = Mathf.Max(right, m_positions[i].x);
                bottom = Mathf.Min(bottom, m_positions[i].y);
                top = Mathf.Max(top, m_positions[i].y);
            }
            return Rect.MinMaxRect(left, bottom, right, top);
        }
    }
    
    //-----------------------------
    // runtime geometry manipulation
    
    public virtual void SetAlpha(float fAlpha)
    {
    	// Only alpha is overwritten, and RGB is kept. Nothing happens when no colors are cached,
    	// and no mesh is created here.
    	if (m_color != null)
        {
            int cCount = m_color.Length;
            for (int i=0;i<cCount;++i)
            {
                m_color[i].a = fAlpha;
            }
            m_mesh.colors = m_color;
        }
    }
    public virtual void SetColor(Color color)
    {
        // A missing mesh or missing geometry triggers a build first. If the build still yields no
        // positions, the call does nothing.
        if (m_positions == null || m_mesh == null)
        {
            CreateMesh();
        }
        
        if (m_positions == null)
            return;
        
        int vCount = m_positions.Length;
                
        // The color cache is resized to the vertex count, so it matches even if CreateMeshImpl
        // never set colors.
        if (m_color == null || vCount != m_color.Length)
        {
            m_color = new Color[vCount];
        }
        for (int i=0;i<vCount;++i)
        {
            m_color[i] = color;
        }
        m_mesh.colors = m_color;
    }
    
    public virtual void SetColorChannels(Color[] colorArray)
    {
        if (m_positions == null || m_mesh == null)
        {
            CreateMesh();
        }
        
        if (m_positions == null)
            return;
        
        int vCount = m_positions.Length;

        if( colorArray == null )
        {
            Debug.LogError( "ERROR: Corrupt color channels! Expected: " + vCount + " received: null" );
            return; //don't gfx2d->fail
        }

        // A colorArray whose length differs from the vertex count is rejected with an error, and
        // the mesh colors are left unchanged. An accepted array is stored by reference, so later
        // SetAlpha calls write into the caller's array.
        if (m_color == null || vCount != colorArray.Length)
        {
            m_color = new Color[vCount];
            Debug.LogError( "ERROR: Corrupt color channels! Expected: " + vCount + " received: " + colorArray.Length );
            return; //don't gfx2d->fail
        }

        m_color = colorArray;
        m_mesh.colors = m_color;
    }
    #endregion
    
    //-----------------------------
    // events
    public virtual void PostCreate()
    {}
    
    //-----------------------------
    // updates
	public virtual void OnRefresh()
	{
		// The mesh is built only when none exists, so later refreshes do not rebuild the geometry.
		if (m_mesh == null)
		{
			CreateMesh();
		}
	}
	
	public virtual Texture GetCurrentTexture()
	{
		// Only materials that expose _MainTex report a texture; any other material gives null.
		if (material != null && material.HasProperty("_MainTex"))
			return material.mainTexture;
		
		return null;
	}

	public virtual float GetAspectRatio()
	{
		return 1.0f;
	}
}

//--------------------------------------------------------------------
//--------------------------------------------------------------------
public class Gfx2DMesh_RT : Gfx2DMesh
{
    //-----------------------------
    // do the actual work
    public override void CreateMeshImpl()
    {
        base.CreateMeshImpl();
    }
}
