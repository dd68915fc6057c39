/*
 * Gfx2DRect is a layout node that converts between a virtual position and size, measured in its
 * parent's virtual units, and the Unity Transform's local scale and position. UpdateFromElement
 * writes to the transform and UpdateFromTransform reads back from it. RefreshLayout runs the
 * layout components' size pass and then their position pass, and refreshes children through
 * RefreshLayoutDelegate. It then pushes results to the transforms, optionally refreshes meshes,
 * and notifies IGfx2DRectListener components. Mask id and mask level are recomputed on each access
 * by walking up parentRect, so they follow reparenting, and SetParent reapplies the material
 * afterwards. The canvas lookup is cached until the transform's parent changes. UpdateChildren
 * gives siblings cumulative z offsets.
 */
using UnityEngine;
using System;

public class Gfx2DRect : Gfx2DElement
{
    [HeaderAttribute("Rect")]
    public float zOffset = -0.1f;
    /// <summary>
    /// The total depth is the rect's own zOffset plus the offset assigned as a sibling. The setter
    /// keeps the sibling part: with zOffsetAsSibling at -0.2, setting -0.5 stores zOffset as -0.3.
    /// </summary>
    public float currentZOffset { 
        get { return zOffset + zOffsetAsSibling; }
        set { zOffset = value - zOffsetAsSibling; }
    }
    /// <summary>
    /// Assigned by the parent's UpdateChildren before the child's layout is refreshed.
    /// </summary>
    public float zOffsetAsSibling { get; set; }

    public bool isMask = false;
    public bool renderMask = false;
    public bool ignoreMask = false;

    [HeaderAttribute("Masking")]
    public int maskId = -1;
    public float aspectRatio = 1.0f;
    public bool dynamicAspectRatio = false;

    [HeaderAttribute("Layout")]
	public Vector2 minSize = Vector2.zero;
	public Vector2 flexFactor = Vector2.zero; 
	public Vector2 alignment = Vector2.one * 0.5f; 

    Gfx2DMesh meshComp = null;
    MeshRenderer meshRenderer = null;

    [SerializeField]
    public float childrenZOffset = -0.1f;

    public Gfx2DRect parentRect 
    {
        get
        { 
            // Null when the parent element is not a Gfx2DRect, for example a canvas or no parent
            // at all.
            return _parentElement as Gfx2DRect;
        }
    }

    Gfx2DCanvas m_canvasImpl = null;
    public Gfx2DCanvas canvas
    {
	    get
	    {
	        // The direct parent is used if it is a Gfx2DCanvas; otherwise the lookup recurses up
	        // through parentRect. A null result is not cached, so the search repeats on every
	        // access until a canvas is found.
	        if (m_canvasImpl == null)
	        {
	            m_canvasImpl = _parentElement as Gfx2DCanvas;
	            if (m_canvasImpl == null && parentRect != null)
	            {
	            	m_canvasImpl = parentRect.canvas;
	            }
	        }
	        
	        return m_canvasImpl;
        }
    }

    #region Dynamic masking

    // precalced mask ptr
    public int currentMaskId
    {
    	get
    	{
    		// The id is -1 when masking is ignored. An explicit maskId above 0 is used as is. A
    		// nested mask ORs its own bit into the parent's id: if GetNestingLevel returned 3 and
    		// maskLevel were 0, the bit would be 128 >> 2 = 32. A parent id of -1 has all bits
    		// set, so the OR keeps -1. Non-mask rects inherit the parent's id.
    		if (ignoreMask)
    			return -1;
    		
    		if (isMask)
    		{
    			if (maskId > 0) return maskId;
    			else return parentRect == null ? -1 : (parentRect.currentMaskId | (128 >> (Gfx2DMaskManager.GetNestingLevel() - maskLevel - 1)));
    		}
    		else
    		{
    			return parentRect == null ? -1 : parentRect.currentMaskId;
    		}
    	}
    }
    
    // masking level
    public int maskLevel 
    {
    	get
    	{
    		// The level is 0 for a mask with an explicit id. Otherwise each mask ancestor adds one
    		// to the inherited level. A child directly under a level-0 mask gets level 1, and a
    		// root rect gets -1.
    		if (ignoreMask)
    			return -1;
    		
    		if (isMask)
    		{
    			if (maskId > 0) return 0;
    			else return parentRect == null ? -1 : 
    				parentRect.isMask ? parentRect.maskLevel + 1 : parentRect.maskLevel;
    		}
    		else
    		{
    			return parentRect == null ? -1 : 
    				parentRect.isMask ? parentRect.maskLevel + 1 : parentRect.maskLevel;
    		}
    	}
    }
    
    #endregion

    //--------------------------------------------------------------------
    protected override Camera GetGfxCamera()
    {
        // Depends on canvas being found; the camera comes from the owning canvas.
        return canvas.theCamera;
    }

    //--------------------------------------------------------------------
    void Start ()
    {
		UpdateMaterial();
    }

    //--------------------------------------------------------------------
    [Header("Debug")]
    public int dbgMaskLevel;
    public int dbgMaskId;
	void OnEnable()
	{
        // The debug fields are only snapshots taken here and are not kept up to date afterwards.
        UpdateFromTransform();
        dbgMaskId = currentMaskId;        
		dbgMaskLevel = maskLevel;
	}

    //--------------------------------------------------------------------
    protected override void OnTransformParentChanged()
    {
        base.OnTransformParentChanged();
        // Clears the canvas cache so the next access searches the new parent chain.
        m_canvasImpl = null;
    }

    //--------------------------------------------------------------------
	public void UpdateMaterialDelegate( Gfx2DElement child )
    {
        // Children that are not Gfx2DRect are ignored.
        Gfx2DRect r = child as Gfx2DRect;
        if (r != null)
        {
            r.UpdateMaterial();
        }
    }
    
    public void UpdateMaterial(Texture tex = null)
    {
        if (meshComp == null)
        {
            meshComp = GetComponent<Gfx2DMesh>();
		}
        
        if (meshRenderer == null)
        {
            meshRenderer = GetComponent<MeshRenderer>();
        }
        
        if (tex == null && meshComp != null)
        {
        	tex = meshComp.GetCurrentTexture();
        }
        
        if (meshComp != null && meshRenderer != null)
        {
        	// A mesh without a material is given the mask manager's default, after the parent
        	// chain is dumped for diagnosis.
        	if (meshComp.material == null)
        	{
        		Util.DumpParentChain(meshComp.gameObject, "Rect.UpdateMaterial<mesh.material> == null");
        		meshComp.material = Gfx2DMaskManager.Instance.defaultMaterial;
        	}
			
        	if (ignoreMask)
        	{
        		// An ignored mask uses mask id -1 and skips the rect's own mask settings.
        		// Assigning sharedMaterial means every renderer using this variant shares one
        		// material.
        		meshRenderer.sharedMaterial = Gfx2DMaskManager.GetMaterialVariant(meshComp.material, -1, true, false, 0, true).GetMaterial(tex);
        	}
        	else
        	{
        		if (tex == null)
        		{
        			tex = meshComp.GetCurrentTexture();
        		}
				
				// Ids of 0 or below, including the -1 from an unmasked chain, are passed as -1.
				if (currentMaskId > 0)
				{
                	meshRenderer.sharedMaterial = Gfx2DMaskManager.GetMaterialVariant(meshComp.material, 
	            		currentMaskId, 
	            		maskId > 0, 
	            		isMask,
	            		maskLevel, renderMask
						).GetMaterial(tex);
				}
				else
				{
					meshRenderer.sharedMaterial = Gfx2DMaskManager.GetMaterialVariant(meshComp.material, 
	            		-1, 
	            		maskId > 0, 
	            		isMask,
	            		maskLevel, renderMask
						).GetMaterial(tex);
				}
        	}
        }
    }
    
    public override void SetParent(Gfx2DElement newParent)
    {
        base.SetParent(newParent);
		// The material is reapplied because mask id and mask level both depend on the new parent
		// chain.
		UpdateMaterial();
    }
    
    //-----------------------------
    // general helpers
    static private float SafeDiv(float a, float b, float defaultValue = 1.0f)
    {
        // Divisors smaller than 1e-5 in magnitude return defaultValue, so SafeDiv(5, 0) gives 1
        // and SafeDiv(5, 0, 0) gives 0.
        bool bZero = Mathf.Abs(b) < 0.00001f;
        return bZero ? defaultValue : (a/b);
    }

    //--------------------------------------------------------------------
    // update transform from current size/position
    public override void UpdateFromElement()
    {
        base.UpdateFromElement();
        
        // calculate local parameters from virtual sizes
        if (_parentElement != null)
        {
            // Scale and position are stored as fractions of the parent's virtual size. With a
            // parent of (200,100), a size of (50,25) gives scale (0.25,0.25,1), and an offset of
            // (20,10) from the parent gives local position (0.1,0.1). A zero base size yields
            // scale 1 and position 0.
            Vector2 baseSize = _parentElement.GetVirtualSize();
            
            // for now, I doubt we'll ever need to deal with non-proportional scale, so assume [1,1,1] for local scale of Z dimension
            Vector3 newLocalScale = new Vector3( SafeDiv(size.x, baseSize.x, 1.0f), SafeDiv(size.y, baseSize.y, 1.0f), 1.0f);
            _transform.localScale = newLocalScale;
            
            Vector2 localPosition = position - _parentElement.position;
            Vector3 newLocalPos = new Vector3(SafeDiv(localPosition.x, baseSize.x, 0.0f), SafeDiv(localPosition.y, baseSize.y, 0.0f), currentZOffset);
            _transform.localPosition = newLocalPos;
        }
        else
        {
            if (_transform != null)
            {
                _transform.localPosition = Vector3.zero;
                _transform.localScale = Vector3.one;
            }
        }
    }

    //--------------------------------------------------------------------
    // update size/position from current transform
    public override void UpdateFromTransform()
    {
        base.UpdateFromTransform();
        Gfx2DElement parent = _parentElement;
        if (parent != null)
        {
            // This is the inverse of UpdateFromElement: local scale (0.25,0.25) under (200,100)
            // gives size (50,25). The backing fields are written directly; only the root path goes
            // through the position and size properties.
            Vector2 baseSize = _parentElement.GetVirtualSize();

            Vector3 newSize = _transform.localScale;

            // update current values
            m_size = new Vector2(baseSize.x * newSize.x, baseSize.y * newSize.y);

            m_position = Vector2.Scale(_transform.localPosition, baseSize) + _parentElement.position;
        }
        else
        {
            // root element
            position = Vector2.zero;
            size = Vector2.one; // The root element is always the same size as the screen/canvas
        }
    }

    //--------------------------------------------------------------------
    public Rect GetElementRect()
    {
        if (canvas == null)
        {
            // Without a canvas, the rect is offset by the pivot: position (10,10), size (4,2) and
            // pivot (0.5,0.5) give x 8, y 9, width 4, height 2.
            return new Rect(position - Vector2.Scale(size, pivot), size);
        }

        // hack to workout untouched position/size
        Rect screenRect = GetScreenRect();
        Rect canvasScreenRect = canvas.GetScreenRect();

        // The screen size is scaled by the ratio of canvas virtual size to canvas screen size, and
        // the origin is measured from the canvas's bottom-left corner.
        float newWidth = screenRect.width * canvas.size.x / canvasScreenRect.width;
        float newHeight = screenRect.height * canvas.size.y / canvasScreenRect.height;

        float newX = (canvas.position.x - canvas.size.x * canvas.pivot.x) + (screenRect.xMin - canvasScreenRect.xMin) * canvas.width / canvasScreenRect.width;
        float newY = (canvas.position.y - canvas.size.y * canvas.pivot.y) + (screenRect.yMin - canvasScreenRect.yMin) * canvas.height / canvasScreenRect.height;
        return new Rect() {xMin = newX, xMax = newX + newWidth, yMin = newY, yMax = newY + newHeight};

    }
    
    public Rect GetActualRect()
    {
        Rect bnds = GetScreenRect();
        
        Vector2 min = canvas.ScreenToCanvas(bnds.min);
        Vector2 max = canvas.ScreenToCanvas(bnds.max);
        return new Rect()
        {
            min = min,
            max = max
        };
    }
    
    public Vector2 GetVirtualScale()
    {
        Rect actRect = GetActualRect();
        // This is the ratio of virtual size to actual canvas-space size; a virtual width of 100
        // drawn 50 wide gives 2. A zero actual extent gives an infinite or NaN result.
        float actScaleX = size.x/actRect.width;
        float actScaleY = size.y/actRect.height;
        
        return new Vector2(actScaleX, actScaleY);
    }

    public Vector2 GetNativeSize()
    {
        Gfx2DMesh oMesh = GetComponent<Gfx2DMesh>();
        if (oMesh == null)
            return size;

        // Falls back to the rect's own size when there is no mesh.
        return oMesh.GetNativeSize();
    }

    MonoBehaviour[] _layoutComponents = null;
    MonoBehaviour[] layoutComponents
    {
        get
        {
            // Cached on first use, so components added later are not seen by the layout passes.
            if (_layoutComponents == null)
            {
                _layoutComponents = GetComponents<MonoBehaviour>();
            }
            
            return _layoutComponents;
        }
    }

    #region UIProfiling

    /// <summary>
    /// Shared by all rects; m_depth only changes while profiling is active.
    /// </summary>
    static private bool m_bActiveProfile = false;
    static int m_depth = 0;

    void BeginProfileSample(string str) {}
    void EndProfileSample() {}

    void IncrementProfileDepth()
    {
        if (m_bActiveProfile)
        {
            m_depth++;
        }
    }

    void DecrementProfileDepth()
    {
        if (m_bActiveProfile)
        {
            m_depth--;
        }
    }
    
    #endregion

    //-----------------------------
    public bool HasVariableSize()
	{
		// Inactive objects are not skipped here, unlike in UpdateSize.
		foreach (MonoBehaviour foo in layoutComponents)
		{
			IGfx2DLayoutComponent comp = foo as IGfx2DLayoutComponent;
			if (comp != null && comp.HasVariableSize()) return true;
		}
        
        return false;
	}
	
	public void UpdateSize()
	{
        int count = layoutComponents.Length;
        if (count > 0)
        {
		    // Variable-size components run before fixed-size ones, so fixed layouts see sizes that
		    // have already been updated.
		    for (int i = 0; i < count; ++i)
		    {
                if (!layoutComponents[i].gameObject.activeInHierarchy)
                    continue;

                IGfx2DLayoutComponent comp = layoutComponents[i] as IGfx2DLayoutComponent;
                if (comp != null && comp.HasVariableSize())
                {
                	comp.UpdateSize();
                }
		    }

		    for (int i = 0; i < count; ++i)
		    {
                if (!layoutComponents[i].gameObject.activeInHierarchy)
                    continue;

                IGfx2DLayoutComponent comp = layoutComponents[i] as IGfx2DLayoutComponent;
                if (comp != null && !comp.HasVariableSize())
                {
                	comp.UpdateSize();
                }
		    }
        }
	}

	public void UpdatePosition()
	{
        int count = layoutComponents.Length;
        if (count > 0)
        {
            int nChildrenUpdating = 0;
            for (int i = 0; i < count; ++i)
            {
                IGfx2DLayoutComponent comp = layoutComponents[i] as IGfx2DLayoutComponent;
                if (comp != null)
                {
                    comp.UpdatePosition();
                    if (comp.IsUpdatingChildren())
                        nChildrenUpdating++;
                }
            }

            // When no component reports that it updates children itself, the children are
            // refreshed here so they are not left stale.
            if (nChildrenUpdating == 0)
                ForeachChild(RefreshLayoutDelegate);
        }
	}

	public void UpdateAspectRatio()
	{
		if (dynamicAspectRatio)
		{
			Gfx2DMesh mesh = GetComponent<Gfx2DMesh>();
			// Without a mesh the ratio comes from size, so a zero height gives an infinite or NaN
			// value.
			if (mesh != null) aspectRatio = mesh.GetAspectRatio();
			else aspectRatio = size.x/size.y;
		}
	}

    public void RefreshLayoutDelegate(Gfx2DElement child)
    {
        Gfx2DRect r = child as Gfx2DRect;
        if (r != null && r.gameObject.activeInHierarchy)
        {
            // The child first syncs from its transform, and refreshes with false so that meshes
            // are only updated by the top-level call.
            r.UpdateFromTransform();
            r.RefreshLayout(false);
        }
    }

    public override void RefreshLayout (bool bUpdateMeshes)
	{
		base.RefreshLayout(bUpdateMeshes);

        // Counts only components that implement IGfx2DLayoutComponent.
        int activeCount = layoutComponents.Length;
        for (int i = layoutComponents.Length - 1; i >= 0; --i)
        {
            if (!(layoutComponents[i] is IGfx2DLayoutComponent)) activeCount--;
        }

        if (activeCount > 0)
        {
            // With a dynamic aspect ratio, the size and position passes run again after the
            // children refresh, because the children can change what the layout measures. The
            // aspect ratio is taken last.
            if (dynamicAspectRatio)
            {
                UpdateSize();
                UpdatePosition();
                ForeachChild(RefreshLayoutDelegate);
                UpdateSize();
                UpdatePosition();
                UpdateAspectRatio();
            }
            else
            {
                UpdateSize();
                UpdatePosition();
            }
        }
        else
        {
            // Without layout components, the aspect ratio is updated before the children refresh.
            UpdateAspectRatio();
            ForeachChild(RefreshLayoutDelegate);
        }

        // Results are pushed to the transforms before meshes are rebuilt and listeners are
        // notified.
        UpdateFromElementRecursive();
        if ( bUpdateMeshes )
        {
            UpdateMeshes();
        }

	    Gfx2DComponent[] comps = GetComponents<Gfx2DComponent>( );
	    if ( comps != null )
		{
			for ( int i = 0; i < comps.Length; ++i )
			{
				if ( comps[i] is IGfx2DRectListener )
					( comps[i] as IGfx2DRectListener ).OnRefreshLayout( );
			}
		}
    }

	public void UpdateMeshes()
	{
		// Covers this object and its active descendants. Each mesh is refreshed before its rect's
		// material is set with the mesh's current texture.
		Gfx2DMesh[] comps = GetComponentsInChildren<Gfx2DMesh>();
		if (comps != null && comps.Length > 0)
		{
			foreach(Gfx2DMesh comp in comps) 
			{
				comp.OnRefresh();
                comp.Rect2D.UpdateMaterial(comp.GetCurrentTexture());
			}
		}
	}

	//--------------------------------------------------------------------
	public void UpdateZOffset()
	{
		Vector3 newLocalPos = _transform.localPosition;
		// Only depth changes; x and y are kept.
		newLocalPos.z = currentZOffset;
		_transform.localPosition = newLocalPos;
	}

//--------------------------------------------------------------------
	public static bool FloatEqual(float a, float b)
	{
		// Values closer than 0.001 count as equal.
		return Mathf.Abs(a-b) < 0.001f;
	}

	public bool IsScreenPointInRect(Vector2 point)
	{
		Rect bounds = GetScreenRect();
		// Edges are inclusive, so a point exactly on the border counts as inside.
		return (bounds.xMin <= point.x && bounds.xMax >= point.x && bounds.yMin <= point.y && bounds.yMax >= point.y);
	}

    public bool OverlapsRect(Rect other)
	{
		return GetScreenRect().Overlaps(other);
	}

	public bool IsCanvasPointInRect(Vector2 point)
	{
		// The canvas point is converted to screen space before the test.
		return IsScreenPointInRect(canvas.CanvasToScreen(point));
	}


	// layout glue
	public override void UpdateChildren()
	{
        base.UpdateChildren();
        float childZOffset = 0;
        int nChildCount = _transform.childCount;
		for (int i=0;i<nChildCount;i++)
		{
			Gfx2DRect r = _transform.GetChild(i).GetComponent<Gfx2DRect>();
		    // Invalid children are skipped and the valid ones are stacked; each one
		    // processed gets a cumulative depth, e.g. -0.1, -0.2, -0.3.
		    if (!IsChildValid(r))
		        continue;

            childZOffset += childrenZOffset;
            // Set before RefreshLayout so that UpdateFromElement places the child at its new
            // depth.
            r.zOffsetAsSibling = childZOffset;
		    r.RefreshLayout(false);
		}
	}
}
