/*
 * Arranges a rect's child rects in one column. UpdateSize gives every child the content width and
 * works out heights, and UpdatePosition stacks the children downward from the top edge. The
 * per-child delegates passed to ForeachChild add into shared fields such as the height total, the
 * child count and the flex sum, so UpdateSize resets those fields before each pass. It also fills
 * them before the scaled or flex pass reads them. With variableSize the parent's height grows to
 * fit its children. Otherwise the children are scaled down if they overflow, or spare height is
 * shared among flex children.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof (Gfx2DRect))]
public class Gfx2DLayoutGroupVertical : Gfx2DLayoutGroup
{
    /// <summary>
    /// These fields carry totals and cursors from the passes into the per-child delegates, so they
    /// stay valid only during one UpdateSize or UpdatePosition call.
    /// </summary>
    float totalChildrenHeight;
    float totalChildrenFlexHeight;
    float childWidth;
    int childrenCount;
    float flexHeight;
    float scaleFactor = 1f;
    float offsetX;
    float left, top, thisY;
    Vector2 dummyV2 = Vector2.zero;

    public override bool IsHorizontalFixed ()
    {
        return false;
    }

    /// <summary>
    /// A child that is not variable gets its height from aspectRatio, for example width 200 and
    /// ratio 2 give 100, or from minSize.y. Every child's final height is added to the total.
    /// </summary>
    public void UpdateVariableSizeDelegate (Gfx2DElement child)
    {
        var oGfxRect = child as Gfx2DRect;

        if (oGfxRect != null)
        {
            childrenCount++;
            oGfxRect.width = childWidth;
            if (oGfxRect.HasVariableSize())
            {
                oGfxRect.UpdateSize();
            }
            else
            {
                if (oGfxRect.aspectRatio > 0)
                {
                    oGfxRect.height = childWidth / oGfxRect.aspectRatio;
                }
                else
                {
                    oGfxRect.height = oGfxRect.minSize.y;
                }
                oGfxRect.UpdateSize();
            }
            totalChildrenHeight += oGfxRect.height;
        }
    }

    /// <summary>
    /// A child with neither variable size nor aspectRatio counts only minSize.y here and adds its
    /// flexFactor.y to the flex sum, so the flex pass can share out the spare height.
    /// </summary>
    public void UpdateFixedSizeDelegate (Gfx2DElement child)
    {
        var oGfxRect = child as Gfx2DRect;

        if (oGfxRect != null)
        {
            childrenCount++;
            oGfxRect.width = childWidth;

            if (oGfxRect.HasVariableSize())
            {
                oGfxRect.UpdateSize();
                totalChildrenHeight += oGfxRect.height;
            }
            else
            {
                if (oGfxRect.aspectRatio > 0)
                {
                    oGfxRect.height = childWidth / oGfxRect.aspectRatio;
                    totalChildrenHeight += oGfxRect.height;
                }
                else
                {
                    oGfxRect.height = oGfxRect.minSize.y;
                    totalChildrenFlexHeight += oGfxRect.flexFactor.y;
                    totalChildrenHeight += oGfxRect.minSize.y;
                }
            }
        }
    }

    public void UpdateFlexSizeDelegate (Gfx2DElement child)
    {
        var oGfxRect = child as Gfx2DRect;

        if (oGfxRect != null)
        {
            if (oGfxRect.HasVariableSize())
            {
                // do nothing since it has variable size
            }
            else
            {
                if (oGfxRect.aspectRatio > 0)
                {
                    // "do nothing"
                }
                else
                {
                    if (totalChildrenFlexHeight > 0)
                    {
                        // Example: flexHeight 60 and flex factors 1 and 2 (sum 3) add 20 and 40 to
                        // each child's minSize.y.
                        oGfxRect.height = oGfxRect.minSize.y + flexHeight * oGfxRect.flexFactor.y / totalChildrenFlexHeight;
                    }
                    else
                    {
                        oGfxRect.height = oGfxRect.minSize.y;
                    }
                }

                oGfxRect.UpdateSize();
            }
        }
    }

    /// <summary>
    /// Both branches multiply size by scaleFactor, so the width and the height shrink together.
    /// </summary>
    public void UpdateScaledSizeDelegate (Gfx2DElement child)
    {
        var oGfxRect = child as Gfx2DRect;

        if (oGfxRect != null)
        {
            if (oGfxRect.HasVariableSize())
            { // at least one child with variable size, update!
                oGfxRect.size *= scaleFactor;
                oGfxRect.UpdateSize();
            }
            else
            {
                oGfxRect.size *= scaleFactor;
                oGfxRect.UpdateSize();
            }
        }
    }

    public override void UpdateSize ()
    {
        scaleFactor = 1f;
        offsetX = 0;

        var parent = Rect2D;

        childWidth = parent.GetVirtualSize().x - paddingLeft - paddingRight;

        if (variableSize)
        {
            totalChildrenHeight = 0;
            childrenCount = 0;
            parent.ForeachChild (UpdateVariableSizeDelegate);
            // Spacing is counted only between children, so n children have n-1 gaps.
            parent.height = totalChildrenHeight + paddingTop + paddingBottom + (childrenCount - 1) * paddingSpacing;
        }
        else
        {
            totalChildrenHeight = 0;
            totalChildrenFlexHeight = 0;
            childrenCount = 0;
            parent.ForeachChild (UpdateFixedSizeDelegate);
            // This is the height the children need at their minimum sizes, including padding and
            // gaps.
            float loosingHeight = totalChildrenHeight + paddingTop + paddingBottom + (childrenCount - 1) * paddingSpacing;
            float parentVirtualHeight = Rect2D.GetVirtualSize().y;

            if (loosingHeight > parentVirtualHeight)
            { // shrink children
                // Example: 500 needed and 400 available give a scaleFactor of 0.8. A near-zero
                // need gives 0 and avoids dividing by it.
                scaleFactor = Mathf.Abs (loosingHeight) < 0.0001f ? 0f : parentVirtualHeight / loosingHeight;
                // Scaled children are narrower than the column. With alignment.x 0.5, a childWidth
                // of 200 and a factor of 0.8, this shifts them 20 to the right so they sit
                // centred.
                offsetX = childWidth * (1 - scaleFactor) * parent.alignment.x;
                parent.ForeachChild (UpdateScaledSizeDelegate);
                flexHeight = 0;
            }
            else
            {
                flexHeight = parentVirtualHeight - loosingHeight;
                parent.ForeachChild (UpdateFlexSizeDelegate);
            }
        }
    }

    /// <summary>
    /// Puts each child's top edge at the running top, then lowers top by the child's height plus
    /// spacing, so children stack in ForeachChild order.
    /// </summary>
    public void UpdatePositionDelegate (Gfx2DElement child)
    {
        var oGfxRect = child as Gfx2DRect;
        if (oGfxRect != null)
        {
            float curTop = top;
            top -= oGfxRect.height + paddingSpacing;
            dummyV2.Set (left + oGfxRect.pivot.x * oGfxRect.width + offsetX, curTop - oGfxRect.height * (1f - oGfxRect.pivot.y));
            oGfxRect.position = dummyV2;
            oGfxRect.UpdatePosition();
        }
    }

    public override void UpdatePosition ()
    {
        var parent = Rect2D;
        var virtSize = parent.GetVirtualSize();

        float parentWidth = virtSize.x;
        float parentHeight = virtSize.y;

        // Finds the content area's left and top edges from the parent's pivot. Example: position y
        // 0, height 100, pivot y 0.5 and paddingTop 10 give top 40.
        left = parent.position.x - parentWidth * parent.pivot.x + paddingLeft;
        top = parent.position.y + parentHeight * (1f - parent.pivot.y) - paddingTop;
        thisY = top + paddingTop;
        parent.ForeachChild (UpdatePositionDelegate);
    }

    public override bool IsUpdatingChildren ()
    {
        return true;
    }
}
