/*
 * Layers every Gfx2DRect child over the same area. UpdateSize gives each child the parent's
 * virtual size less the padding, so (100,50) with padding 5 all round gives (90,40).
 * UpdatePosition then puts each child's lower-left corner at the parent rect's lower-left corner
 * plus paddingLeft and paddingBottom.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof (Gfx2DRect))]
public class Gfx2DLayoutGroupStack : Gfx2DLayoutGroup
{
    private Vector2 childSize;
    private Vector2 childPos;
	
    public void UpdateSizeDelegate (Gfx2DElement child)
    {
        var oGfxRect = child as Gfx2DRect;
        if (oGfxRect == null)
            return;

        // Only Gfx2DRect children are sized; any other element is skipped.
        oGfxRect.size = childSize;
        oGfxRect.UpdateSize();
    }

    public override void UpdateSize ()
    {
        childSize = 
            Rect2D.GetVirtualSize() 
            - new Vector2 (paddingLeft + paddingRight, paddingBottom + paddingTop);

        Rect2D.ForeachChild (UpdateSizeDelegate);
    }

    public void UpdatePositionDelegate (Gfx2DElement child)
    {
        var oGfxRect = child as Gfx2DRect;
        if (oGfxRect == null)
            return;

        // Adding size times pivot turns the corner into the child's pivot point: size (90,40) and
        // pivot (0.5,0.5) at corner (5,5) give (50,25).
        oGfxRect.position = childPos + Vector2.Scale (oGfxRect.size, oGfxRect.pivot);

        oGfxRect.UpdateSize();
        oGfxRect.RefreshLayout();
    }

    public override void UpdatePosition ()
    {
        childPos = Rect2D.GetRect().min + new Vector2 (paddingLeft, paddingBottom);
        Rect2D.ForeachChild (UpdatePositionDelegate);
    }

    /// <summary>
    /// Always false, regardless of variableSize.
    /// </summary>
    public override bool HasVariableSize ()
    {
        return false;
    }

    public override bool IsUpdatingChildren ()
    {
        return true;
    }
}
