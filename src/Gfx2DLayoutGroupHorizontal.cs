/*
 * Places Gfx2DRect children in a single row inside the parent's virtual height less the vertical
 * padding. UpdateSize sets each child's height and then either grows the parent to the total width
 * (variableSize) or fits the children into the parent's virtual width. If they are too wide, all
 * of them shrink by one scale factor; otherwise the spare width goes to the flexible children in
 * proportion to flexFactor.x. UpdatePosition then walks the children left to right with a running
 * cursor, reading scaleFactor and offsetY from the last UpdateSize, so the two must run in that
 * order.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof (Gfx2DRect))]
public class Gfx2DLayoutGroupHorizontal : Gfx2DLayoutGroup
{
    /// <summary>
    /// Running totals filled by the size delegates during one ForeachChild pass; UpdateSize resets
    /// them before each pass.
    /// </summary>
    float totalChildrenWidth;
    float totalChildrenFlexWidth;
    float childHeight;
    int childrenCount;
    float flexWidth;
    float scaleFactor = 1f;
    float offsetY;
    float left, top, thisX;
    Vector2 dummyV2 = Vector2.zero;

    /// <summary>
    /// A child's width comes from its own UpdateSize if it sizes itself, otherwise from its aspect
    /// ratio times childHeight, otherwise from its minimum width.
    /// </summary>
    public void UpdateVariableSizeDelegate (Gfx2DElement child)
    {
        var oGfxRect = child as Gfx2DRect;

        if (oGfxRect != null)
        {
            childrenCount++;
            oGfxRect.height = childHeight;
            if (oGfxRect.HasVariableSize())
            {
                oGfxRect.UpdateSize();
            }
            else
            {
                if (oGfxRect.aspectRatio > 0)
                {
                    oGfxRect.width = childHeight * oGfxRect.aspectRatio;
                }
                else
                {
                    oGfxRect.width = oGfxRect.minSize.x;
                }
                oGfxRect.UpdateSize();
            }
            totalChildrenWidth += oGfxRect.width;
        }
    }

    /// <summary>
    /// Children with no aspect ratio start at their minimum width and add their flexFactor.x to the
    /// flexible total; the others count at their full width only. A dynamic aspect ratio is
    /// refreshed before it is read.
    /// </summary>
    public void UpdateFixedSizeDelegate (Gfx2DElement child)
    {
        var oGfxRect = child as Gfx2DRect;

        if (oGfxRect != null)
        {
            childrenCount++;
            oGfxRect.height = childHeight;

            if (oGfxRect.HasVariableSize())
            {
                oGfxRect.UpdateSize();
                totalChildrenWidth += oGfxRect.width;
            }
            else
            {
                if (oGfxRect.dynamicAspectRatio)
                {
                    oGfxRect.UpdateAspectRatio();
                }

                if (oGfxRect.aspectRatio > 0)
                {
                    oGfxRect.width = childHeight * oGfxRect.aspectRatio;
                    totalChildrenWidth += oGfxRect.width;
                }
                else
                {
                    oGfxRect.width = oGfxRect.minSize.x;
                    totalChildrenFlexWidth += oGfxRect.flexFactor.x;
                    totalChildrenWidth += oGfxRect.minSize.x;
                }
            }
        }
    }

    /// <summary>
    /// Spare width goes only to children that neither size themselves nor have an aspect ratio:
    /// with flexWidth 60 and flex factors 1 and 2, they gain 20 and 40.
    /// </summary>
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
                    if (totalChildrenFlexWidth > 0)
                    {
                        oGfxRect.width = oGfxRect.minSize.x + flexWidth * oGfxRect.flexFactor.x / totalChildrenFlexWidth;
                    }
                    else
                    {
                        oGfxRect.width = oGfxRect.minSize.x;
                    }
                }

                oGfxRect.UpdateSize();
            }
        }
    }

    /// <summary>
    /// Both branches shrink both axes of the child by scaleFactor and then rebuild it.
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
        offsetY = 0;

        var parent = Rect2D;

        childHeight = parent.GetVirtualSize().y - paddingTop - paddingBottom;

        if (variableSize)
        {
            totalChildrenWidth = 0;
            childrenCount = 0;
            parent.ForeachChild (UpdateVariableSizeDelegate);
            // The width spans all children, the padding and one spacing between each pair;
            // minSize.x is set to match and flexFactor.x is set to 0.
            parent.width = totalChildrenWidth + paddingLeft + paddingRight + (childrenCount - 1) * paddingSpacing;
            dummyV2 = parent.minSize;
            dummyV2.x = parent.width;
            parent.minSize = dummyV2;
            dummyV2 = parent.flexFactor;
            dummyV2.x = 0;
            parent.flexFactor = dummyV2;
        }
        else
        {
            totalChildrenWidth = 0;
            totalChildrenFlexWidth = 0;
            childrenCount = 0;
            parent.ForeachChild (UpdateFixedSizeDelegate);
            // loosingWidth is the row's natural width, including padding and spacing.
            float loosingWidth = totalChildrenWidth + paddingLeft + paddingRight + (childrenCount - 1) * paddingSpacing;
            float parentVirtualWidth = Rect2D.GetVirtualSize().x;

            if (loosingWidth > parentVirtualWidth)
            {
                // The row is too wide. For example, a natural width of 200 in a parent of 150
                // gives scaleFactor 0.75; with childHeight 40 and alignment.y 0, the children move
                // down by offsetY = 40 * 0.25 * 1 = 10.
                scaleFactor = Mathf.Abs (loosingWidth) < 0.0001f ? 0f : parentVirtualWidth / loosingWidth;
                offsetY = childHeight * (1 - scaleFactor) * (1 - parent.alignment.y);
                parent.ForeachChild (UpdateScaledSizeDelegate);
                flexWidth = 0;
            }
            else
            {
                // Otherwise the leftover width is shared among the flexible children.
                flexWidth = parentVirtualWidth - loosingWidth;
                parent.ForeachChild (UpdateFlexSizeDelegate);
            }
        }
    }

    /// <summary>
    /// The cursor advances by the child's width plus the spacing scaled by scaleFactor. The child's
    /// pivot is placed from its left edge and from the row's top less offsetY.
    /// </summary>
    public void UpdatePositionDelegate (Gfx2DElement child)
    {
        var oGfxRect = child as Gfx2DRect;
        if (oGfxRect != null)
        {
            float curLeft = left;
            left += oGfxRect.width + paddingSpacing * scaleFactor;

            dummyV2.Set (curLeft + oGfxRect.pivot.x * oGfxRect.width, top - oGfxRect.height * (1f - oGfxRect.pivot.y) - offsetY);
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

        // left and top mark the inner top-left corner of the parent's virtual rect.
        left = parent.position.x - parentWidth * parent.pivot.x + paddingLeft;
        top = parent.position.y + parentHeight * (1f - parent.pivot.y) - paddingTop;
        thisX = left - paddingLeft;
        parent.ForeachChild (UpdatePositionDelegate);
    }

    public override bool IsUpdatingChildren ()
    {
        return true;
    }
}
