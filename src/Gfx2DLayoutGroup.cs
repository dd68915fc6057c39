/*
 * Base layout component that holds padding, spacing and a variable-size flag. Its UpdateSize and
 * UpdatePosition do nothing; the grid, row, column and stack groups override them.
 */
using UnityEngine;

public class Gfx2DLayoutGroup : Gfx2DComponent, IGfx2DLayoutComponent
{
    public float paddingTop;
    public float paddingBottom;
    public float paddingLeft;
    public float paddingRight;
    public float paddingSpacing;
    public bool variableSize;

    public virtual void UpdateSize ()
    {
    }

    public virtual void UpdatePosition ()
    {
    }

    public virtual bool HasVariableSize ()
    {
        return variableSize;
    }

    public virtual bool IsUpdatingChildren ()
    {
        return false;
    }

    public virtual bool IsHorizontalFixed ()
    {
        return true;
    }

    /// <summary>
    /// Space left inside the horizontal padding; for example, a width of 100 with 5 on each side
    /// gives 90.
    /// </summary>
    public virtual float GetItemHorizontalSize ()
    {
        return Rect2D.size.x - paddingLeft - paddingRight;
    }

    public virtual float GetItemVerticalSize ()
    {
        return Rect2D.size.y - paddingTop - paddingBottom;
    }
}
