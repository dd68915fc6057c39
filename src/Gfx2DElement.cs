/*
 * Gives a MonoBehaviour a 2D rectangle made of a position, a size and a pivot, plus an optional
 * virtual size, and links it to the element on its parent transform. The property setters and the
 * SetXMin-style edge setters change the serialized fields and flag the element dirty. GetRect and
 * GetScreenRect turn those fields into rectangles. Child traversal reads the live transform
 * children and skips missing, inactive or disabled elements. Hooks such as UpdateFromElement and
 * RefreshLayout are empty here for subclasses to fill. _transform is set only once Awake or a
 * parent change has run, so ForeachChild does nothing before that.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Math = UnityEngine.Mathf;

[ExecuteInEditMode]
public class Gfx2DElement : MonoBehaviour
{
    public delegate void ChildDelegate(Gfx2DElement child);

    /// <summary>
    /// m_position is the pivot point of the rectangle, not a corner: GetRect places the corners
    /// around it using m_pivot as a fraction of m_size, so a pivot of (0,0) puts the position on
    /// the min corner.
    /// </summary>
    [SerializeField]
    protected Vector2 m_position;
    [SerializeField]
    protected Vector2 m_size;
    [SerializeField]
    protected Vector2 m_pivot;

    [Header ("Virtual Size")]
    public bool useVirtualSize;
    public Vector2 virtualSize;
    public bool useParentSize;
    public Vector2 parentSizeMultiplier = Vector2.one;

    /// <summary>
    /// Rebuilt by SetupChilds whenever a child element reports a parent change; it holds only the
    /// children that passed IsChildValid at that moment.
    /// </summary>
    private List<Gfx2DElement> childs = new List<Gfx2DElement>();
    /// <summary>
    /// Scratch slot reused on each pass of SetupChilds' loop.
    /// </summary>
    private Gfx2DElement child;


    bool m_bElementDirty;

    /// <summary>
    /// Runs the same caching as a reparent, so _transform and _parentElement are ready before any
    /// layout call.
    /// </summary>
    void Awake()
    {
        OnTransformParentChanged();
    }

    /// <summary>
    /// Unity calls this after the transform's parent changes. It re-caches the transform and the
    /// parent element, then makes the new parent rebuild its child list so that list includes this
    /// element.
    /// </summary>
    protected virtual void OnTransformParentChanged()
    {
        _transform = transform;

        if (_transform.parent != null)
        {
            // Becomes null when the new transform parent has no element.
            _parentElement = _transform.parent.GetComponent<Gfx2DElement>();
        }
        else
        {
            _parentElement = null;
        }

        if (_parentElement != null)
        {
            _parentElement.SetupChilds();
        }
    }

    /// <summary>
    /// Clears childs and refills it from the current direct children in sibling order, keeping only
    /// those IsChildValid accepts; grandchildren are not included.
    /// </summary>
    void SetupChilds()
    {
        _transform = transform;

        childs.Clear();
        var Length = _transform.childCount;
        for (var i = 0; i < Length; ++i)
        {
            child = _transform.GetChild(i).GetComponent<Gfx2DElement>();

            if (!IsChildValid(child))
                continue;

            childs.Add(child);
        }
    }

    /// <summary>
    /// Subclasses override this to choose the camera that GetScreenRect projects through.
    /// </summary>
    protected virtual Camera GetGfxCamera()
    {
        return Camera.main; // default is main camera
    }

    public Vector2 position
    {
        set
        {
            // Each setter writes its backing field and then only flags the element dirty through
            // OnChangeElement; nothing is recomputed at this point.
            m_position = value;
            OnChangeElement();
        }
        get
        {
            return m_position;
        }
    }

    public Vector2 size
    {
        set
        {
            m_size = value;
            OnChangeElement();
        }
        get
        {
            return m_size;
        }
    }

    public float width
    {
        set
        {
            // Writes only the x component of the m_size field in place, so the height is left
            // unchanged.
            m_size.x = value;
            OnChangeElement();
        }
        get
        {
            return m_size.x;
        }
    }

    public float height
    {
        set
        {
            m_size.y = value;
            OnChangeElement();
        }
        get
        {
            return m_size.y;
        }
    }

    public Vector2 pivot
    {
        set
        {
            m_pivot = value;
            OnChangeElement();
        }
        get
        {
            return m_pivot;
        }
    }

    public Transform _transform { get; protected set; }
    public Gfx2DElement _parentElement { get; protected set; }

    /// <summary>
    /// Corners come from subtracting the pivot's share of the size: position (10,20), size (4,6)
    /// and pivot (0.5,0.5) give xMin 8, xMax 12, yMin 17, yMax 23.
    /// </summary>
    public Rect GetRect()
    {
        var oRect = new Rect();
        oRect.xMin = position.x - size.x * pivot.x;
        oRect.xMax = oRect.xMin + size.x;
        oRect.yMin = position.y - size.y * pivot.y;
        oRect.yMax = oRect.yMin + size.y;

        return oRect;
    }

    /// <summary>
    /// Projects the local unit square shifted by the pivot, from -pivot to 1-pivot, through the
    /// transform into world space and then through GetGfxCamera to screen pixels. size is not used
    /// here; the on-screen extent comes from the transform. It needs _transform to be set and a
    /// camera to be returned.
    /// </summary>
    public Rect GetScreenRect()
    {
        var oMin = new Vector3(-pivot.x, -pivot.y);
        var oMax = new Vector3(1f - pivot.x, 1f - pivot.y);
        var oScreenMin = Vector3.zero;
        var oScreenMax = Vector3.one;

        oScreenMin = GetGfxCamera().WorldToScreenPoint(_transform.TransformPoint(oMin));
        oScreenMax = GetGfxCamera().WorldToScreenPoint(_transform.TransformPoint(oMax));

        var oRect = new Rect
        {
            xMin = oScreenMin.x,
            xMax = oScreenMax.x,
            yMin = oScreenMin.y,
            yMax = oScreenMax.y
        };

        return oRect;
    }

    /// <summary>
    /// With useVirtualSize off, the real size is returned. With useParentSize on, the call recurses
    /// up through the parents, so a parent element must exist; for example, a parent virtual size
    /// of (200,100) times a multiplier of (0.5,1) gives (100,100).
    /// </summary>
    public Vector2 GetVirtualSize()
    {
        if (useVirtualSize)
        {
            if (useParentSize)
            {
                return Vector2.Scale(_parentElement.GetVirtualSize(), parentSizeMultiplier);
            }
            else
            {
                return virtualSize;
            }
        }
        else
        {
            return size;
        }
    }

    /// <summary>
    /// Offset from the pivot point to the rectangle's center. It is zero for pivot (0.5,0.5) and
    /// (2,3) for size (4,6) with pivot (0,0).
    /// </summary>
    public Vector2 GetCenterOffset()
    {
        return GetRect().center - position;
    }

    //==============================================================================
    // SET MIN/MAX FUNCTIONS
    public void SetXMin(float xVal, bool bRelative)
    {
        // Moves the left edge to xVal and keeps the right edge where it was, solving for the new
        // size and position. With bRelative, xVal first becomes the parent's position.x plus xVal
        // times the parent's width, so 0.5 under a parent at x 0 with width 100 gives 50.
        if (bRelative)
        {
            if (_parentElement == null) // invalid parent, do nothing
            {
                return;
            }

            // relative position! get it!
            xVal = _parentElement.position.x + xVal * _parentElement.width;
        }

        // fReference is the current right edge. Position 10, size 4 and pivot 0.5 give a right
        // edge of 12; SetXMin(6) then yields size 6 and position 9, whose left edge is 9 - 3 = 6.
        // An xVal past the right edge gives a negative width.
        var fReference = m_position.x + (1f - m_pivot.x) * m_size.x;

        m_position.x = xVal + (fReference - xVal) * m_pivot.x;
        m_size.x = fReference - xVal;
        OnChangeElement();
    }

    /// <summary>
    /// Mirror of SetXMin: the left edge stays fixed while the right edge moves to xVal.
    /// </summary>
    public void SetXMax(float xVal, bool bRelative)
    {
        if (bRelative)
        {
            if (_parentElement == null)
            {
                return;
            }

            xVal = _parentElement.position.x + xVal * _parentElement.width;
        }

        // fReference is the current left edge. Position 10, size 4 and pivot 0.5 have a left edge
        // of 8, and SetXMax(20) gives size 12 and position 14.
        var fReference = m_position.x - m_pivot.x * m_size.x;

        m_position.x = fReference + (xVal - fReference) * m_pivot.x;
        m_size.x = xVal - fReference;
        OnChangeElement();
    }

    /// <summary>
    /// Same solving as SetXMin on the y axis: the yMax edge, position.y plus (1 - pivot.y) times
    /// height, stays fixed while the yMin edge moves.
    /// </summary>
    public void SetYMin(float yVal, bool bRelative)
    {
        if (bRelative)
        {
            if (_parentElement == null) // invalid parent, do nothing
            {
                return;
            }

            // relative position! get it!
            yVal = _parentElement.position.y + yVal * _parentElement.height;
        }

        var fReference = m_position.y + (1f - m_pivot.y) * m_size.y;

        m_position.y = yVal + (fReference - yVal) * m_pivot.y;
        m_size.y = fReference - yVal;
        OnChangeElement();
    }

    /// <summary>
    /// Same as SetXMax on the y axis: the yMin edge stays fixed while the yMax edge moves to yVal.
    /// </summary>
    public void SetYMax(float yVal, bool bRelative)
    {
        if (bRelative)
        {
            if (_parentElement == null)
            {
                return;
            }

            yVal = _parentElement.position.y + yVal * _parentElement.height;
        }

        var fReference = m_position.y - m_pivot.y * m_size.y;

        m_position.y = fReference + (yVal - fReference) * m_pivot.y;
        m_size.y = yVal - fReference;
        OnChangeElement();
    }

    /// <summary>
    /// Empty hook, like RefreshLayout, UpdateFromElement and UpdateFromTransform below; derived
    /// element types supply the behaviour.
    /// </summary>
    public virtual void UpdateChildren()
    {
    }

    /// <summary>
    /// Shorthand that also asks for the mesh update.
    /// </summary>
    public void RefreshLayout()
    {
        RefreshLayout(true);
    }

    public virtual void RefreshLayout(bool bUpdateMeshes)
    {
    }

	/// <summary>
	/// Exact per-component comparison with no tolerance, unlike Unity's == operator on vectors,
	/// which treats nearly equal vectors as equal.
	/// </summary>
	public static bool EqualsV2 (Vector2 v1, Vector2 v2)
	{
		return v1.x == v2.x && v1.y == v2.y;
	}
    
    public static bool EqualsV3 (Vector3 v1, Vector3 v2)
    {
        return v1.x == v2.x && v1.y == v2.y && v1.z == v2.z;
    }
    
    public virtual void UpdateFromElement()
    {
    }

    public virtual void UpdateFromTransform()
    {
    }

    /// <summary>
    /// A child counts only if it exists, its GameObject is active in the hierarchy and the
    /// component itself is enabled; SetupChilds and ForeachChild both rely on this test.
    /// </summary>
    public static bool IsChildValid(Gfx2DElement child)
    {
        return child != null &&
            child.gameObject.activeInHierarchy &&
            child.enabled;
    }

    /// <summary>
    /// Reads the transform's direct children fresh on every call, in sibling order, instead of the
    /// cached childs list, so changes since the last SetupChilds are seen.
    /// </summary>
    public void ForeachChild(ChildDelegate childDelegate)
    {
        if (_transform == null)
            return; // nothing to do

        var Length = _transform.childCount;
        for (var i = 0; i < Length; ++i)
        {
            var child = _transform.GetChild(i).GetComponent<Gfx2DElement>();

            if (!IsChildValid(child))
                continue;

            childDelegate(child);
        }
    }

    /// <summary>
    /// BroadcastMessage calls BroadcastUpdateFromTransform by name on components of this GameObject
    /// and its descendants, so this element is refreshed together with its subtree.
    /// </summary>
    public void UpdateFromTransformRecursive()
    {
        // do I want to handle this myself?
        BroadcastMessage("BroadcastUpdateFromTransform");
    }

    /// <summary>
    /// Adapter with the ChildDelegate signature, so ForeachChild can start the recursion on each
    /// child.
    /// </summary>
    public void UpdateFromTransformDelegate(Gfx2DElement child)
    {
        child.UpdateFromTransformRecursive();
    }

    public void BroadcastUpdateFromTransform()
    {
        UpdateFromTransform();
    }

    public void UpdateFromElementDelegate(Gfx2DElement child)
    {
        child.UpdateFromElementRecursive();
    }

    /// <summary>
    /// Pre-order walk: this element updates before its children, and each child then repeats the
    /// walk for its own children, visiting only those that pass IsChildValid.
    /// </summary>
    public void UpdateFromElementRecursive()
    {
        UpdateFromElement();
        ForeachChild(UpdateFromElementDelegate);
    }

    /// <summary>
    /// _transform is filled in first if nothing has cached it yet, because the reparent call below
    /// reads it. Passing null moves the transform to the scene root. Unity then sends
    /// OnTransformParentChanged, which refreshes _parentElement and the new parent's child list.
    /// </summary>
    public virtual void SetParent(Gfx2DElement newParent)
    {
        if (_transform == null)
        {
            OnTransformParentChanged();
        }

        _transform.SetParent(newParent == null ? null : newParent._transform);

        UpdateFromElement();
    }

    void OnChangeElement()
    {
        m_bElementDirty = true;
    }
}
