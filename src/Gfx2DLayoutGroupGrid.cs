/*
 * Lays out Gfx2DRect children on a grid of rows and columns. UpdateSize gathers the valid children
 * into elemList, works out the row and column counts and one cell size kept in itemW and itemH,
 * optionally resizes the parent to fit, and then sizes each child. UpdatePosition walks elemList
 * and places the children cell by cell, so it relies on UpdateSize having run first. A row or
 * column count of zero or less means that count is derived from the number of children. The
 * private UpdateLayout methods size and place in a single pass using locals instead of the shared
 * fields.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof (Gfx2DRect))]
public class Gfx2DLayoutGroupGrid : Gfx2DLayoutGroup
{
    /// <summary>
    /// When rows and columns are both zero, UpdateSize only applies the padding (with variableSize)
    /// and UpdatePosition places nothing.
    /// </summary>
    public int rows;
    public int columns;
    public float rowSize;
    public float columnSize;
    /// <summary>
    /// Read only by UpdatePosition when rows is positive; false fills each column top to bottom
    /// before moving right.
    /// </summary>
    public bool hasLeftToRightOrdering = true;
    /// <summary>
    /// Cell width divided by cell height. In UpdateSize, a value of zero or less lets rowSize,
    /// columnSize or the parent's size set each axis on its own.
    /// </summary>
    public float itemAspectRatio;
    /// <summary>
    /// Cell size written by UpdateSize and read later by UpdateChildSizeDelegate and
    /// UpdatePosition.
    /// </summary>
    float itemW, itemH;

    /// <summary>
    /// Valid Gfx2DRect children from the last UpdateSize, in sibling order; UpdatePosition indexes
    /// into this list.
    /// </summary>
    private List<Gfx2DRect> elemList = new List<Gfx2DRect>();
    /// <summary>
    /// Reused scratch vector; Vector2 is a struct, so each assignment to a child's size or position
    /// copies it.
    /// </summary>
    private Vector2 dummyV2 = Vector2.zero;

    /// <summary>
    /// Resizes the grid's own rect to fit its content, choosing the cell size from whichever of
    /// rowSize, columnSize and the rect's current size is set, then sizes and places every child.
    /// </summary>
    private void UpdateLayoutVariable ()
    {
        Gfx2DRect oGfxRect = GetComponent <Gfx2DRect> ();
        List <Gfx2DRect> childList = GetChildren (oGfxRect);

        int totalChildCount = childList.Count;

        float itemW = columnSize;
        float itemH = rowSize;
        float rectW = oGfxRect.size.x;
        float rectH = oGfxRect.size.y;

        int rows = this.rows;
        int cols = columns;

        bool horzOrdering = true;

        if (this.rows <= 0)
        {
            // Ceiling division: 7 children in 3 columns gives (7 + 2) / 3 = 3 rows.
            rows = (totalChildCount + columns - 1) / columns;
        }
        else if (columns <= 0)
        {
            // With a fixed row count and no column count, the children run down each column first.
            horzOrdering = false;
            cols = (totalChildCount + this.rows - 1) / this.rows;
        }

        if (rowSize <= 0)
        { // rowSize not specified
            if (columnSize <= 0)
            { // columnSize not specified
                if (this.rows <= 0)
                { // rows not specified
                    // Neither cell dimension is given and rows are derived, so the rect's width
                    // sets the cell width, the aspect ratio sets the height, and the rect's height
                    // is recomputed to fit. For example, width 110, padding 5 per side, spacing 5
                    // and 3 columns give (110 - 10 - 10) / 3 = 30.
                    itemW = (rectW - paddingLeft - paddingRight - (cols - 1) * paddingSpacing) / cols;
                    itemH = itemW / itemAspectRatio;
                    rectH = paddingTop + paddingBottom + (rows - 1) * paddingSpacing + rows * itemH;
                }
                else
                { // rows is specified
                    // Rows are given, so the rect's height sets the cell height and the rect's
                    // width is recomputed instead.
                    itemH = (rectH - paddingTop - paddingBottom - (rows - 1) * paddingSpacing) / rows;
                    itemW = itemH * itemAspectRatio;
                    rectW = paddingLeft + paddingRight + (cols - 1) * paddingSpacing + cols * itemW;
                }
            }
            else
            { // columnSize is specified
                itemW = columnSize;
                itemH = columnSize / itemAspectRatio;
                rectW = paddingLeft + paddingRight + (cols - 1) * paddingSpacing + cols * itemW;
                rectH = paddingTop + paddingBottom + (rows - 1) * paddingSpacing + rows * itemH;
            }
        }
        else
        { // rowSize specified
            if (columnSize <= 0)
            { // column not specified
                itemH = rowSize;
                itemW = rowSize * itemAspectRatio;
            }
            else
            { // column specified
                itemH = rowSize;
                itemW = columnSize;
            }
            // Both rect dimensions follow from the cell size: padding, plus spacing between cells,
            // plus the cells themselves.
            rectW = paddingLeft + paddingRight + (cols - 1) * paddingSpacing + cols * itemW;
            rectH = paddingTop + paddingBottom + (rows - 1) * paddingSpacing + rows * itemH;
        }

        oGfxRect.size = new Vector2(rectW, rectH);

        // baseX is the rect's left edge and baseY its top (yMax) edge; cells are counted from
        // there.
        float baseX = oGfxRect.position.x - oGfxRect.size.x * oGfxRect.pivot.x;
        float baseY = oGfxRect.position.y + oGfxRect.size.y * (1f - oGfxRect.pivot.y);

        for (int i = 0; i < totalChildCount; ++i)
        {
            // Cell index for child i, row by row by default: i = 4 with 3 columns is column 1, row
            // 1. With column ordering and 2 rows, the same child is column 2, row 0.
            int c = i % cols;
            int r = i / cols;
            if (!horzOrdering)
            {
                c = i / rows;
                r = i % rows;
            }

            // Each column steps right by itemW plus spacing and each row steps down by itemH plus
            // spacing, with a correction from the child's own pivot.
            float xVal = baseX + paddingLeft + c * (paddingSpacing + itemW) - itemW * childList[i].pivot.x;
            float yVal = baseY - paddingTop - r * (paddingSpacing + itemH) - itemH * childList[i].pivot.y - itemH;

            childList[i].size = new Vector2(itemW, itemH);
            childList[i].position = new Vector2(xVal, yVal);
            childList[i].RefreshLayout();
        }

        // The fitted size also becomes the rect's minimum size.
        oGfxRect.minSize = oGfxRect.size;
    }

    /// <summary>
    /// Keeps the rect's current size and divides it evenly among the cells, so the children shrink
    /// or grow to fill it.
    /// </summary>
    private void UpdateLayoutFixed ()
    {
        Gfx2DRect oGfxRect = GetComponent <Gfx2DRect> ();

        List <Gfx2DRect> childList = GetChildren (oGfxRect);

        int totalChildCount = childList.Count;

        float itemW = columnSize;
        float itemH = rowSize;
        float rectW = oGfxRect.size.x;
        float rectH = oGfxRect.size.y;

        int rows = this.rows;
        int cols = columns;

        bool horzOrdering = true;

        if (this.rows <= 0)
        {
            rows = (totalChildCount + columns - 1) / columns;
        }
        else if (columns <= 0)
        {
            horzOrdering = false;
            cols = (totalChildCount + this.rows - 1) / this.rows;
        }

        // For example, height 100, padding 5 top and bottom, spacing 5 and 2 rows give (100 - 10 -
        // 5) / 2 = 42.5.
        itemW = (rectW - paddingLeft - paddingRight - (cols - 1) * paddingSpacing) / cols;
        itemH = (rectH - paddingTop - paddingBottom - (rows - 1) * paddingSpacing) / rows;


        float baseX = oGfxRect.position.x - oGfxRect.size.x * oGfxRect.pivot.x;
        float baseY = oGfxRect.position.y + oGfxRect.size.y * (1f - oGfxRect.pivot.y);

        for (int i = 0; i < totalChildCount; ++i)
        {
            int c = i % cols;
            int r = i / cols;
            if (!horzOrdering)
            {
                c = i / rows;
                r = i % rows;
            }

            float xVal = baseX + paddingLeft + c * (paddingSpacing + itemW) - itemW * childList[i].pivot.x;
            float yVal = baseY - paddingTop - r * (paddingSpacing + itemH) - itemH * childList[i].pivot.y - itemH;

            childList[i].size = new Vector2(itemW, itemH);
            childList[i].position = new Vector2(xVal, yVal);
            childList[i].RefreshLayout();
        }
    }

    /// <summary>
    /// Same validity test as IsChildValid, but only Gfx2DRect components count; the order is the
    /// sibling order.
    /// </summary>
    private List <Gfx2DRect> GetChildren (Gfx2DRect rect2D)
    {
        var list = new List <Gfx2DRect>();

        var trans = rect2D._transform;
        var numChild = trans.childCount;
        for (var i = 0; i < numChild; ++i)
        {
            var child = trans.GetChild(i).GetComponent <Gfx2DRect>();
            if (child != null && child.gameObject.activeInHierarchy && child.enabled)
            {
                list.Add (child);
            }
        }

        return list;
    }

    /// <summary>
    /// Used with ForeachChild to gather Gfx2DRect children into elemList; other element types are
    /// dropped.
    /// </summary>
    public void AddChildDelegate (Gfx2DElement child)
    {
        var oGfxRect = child as Gfx2DRect;

        if (oGfxRect != null)
        {
            elemList.Add (oGfxRect);
        }
    }

    /// <summary>
    /// Gives each Gfx2DRect child the cell size held in the fields, then lets it recompute its own
    /// content.
    /// </summary>
    public void UpdateChildSizeDelegate (Gfx2DElement child)
    {
        var oGfxRect = child as Gfx2DRect;

        if (oGfxRect != null)
        {
            dummyV2.Set (itemW, itemH);
            oGfxRect.size = dummyV2;
            oGfxRect.UpdateSize();
        }
    }

    /// <summary>
    /// Order matters: elemList is rebuilt first so that UpdatePosition later sees the same
    /// children, and the cell size is stored in the fields before UpdateChildSizeDelegate reads it.
    /// </summary>
    public override void UpdateSize ()
    {
        var parent = Rect2D;

        elemList.Clear();
        parent.ForeachChild (AddChildDelegate);

        // With no row or column count there is nothing to divide. A variable-size grid collapses
        // to its padding, and the children are left untouched.
        if (columns == 0 && rows == 0)
        {
            if (variableSize)
            {
                dummyV2.Set (paddingLeft + paddingRight, paddingTop + paddingBottom);
                parent.size = dummyV2;
            }

            return;
        }

        // The missing count comes from ceiling division: 5 children with 2 columns need 3 rows.
        int totalRows = rows > 0 ? rows : (elemList.Count + columns - 1) / columns;
        int columnsPerRow = columns > 0 ? columns : (elemList.Count + rows - 1) / rows;

        if (variableSize)
        {
            // The cell size is taken from rowSize first, then from columnSize, then from the
            // parent's height when rows is set or from its width otherwise; the aspect ratio gives
            // the other side.
            if (itemAspectRatio > 0)
            {
                if (rowSize > 0)
                {
                    itemH = rowSize;
                    itemW = itemH * itemAspectRatio;
                }
                else if (columnSize > 0)
                {
                    itemW = columnSize;
                    itemH = itemW / itemAspectRatio;
                }
                else
                {
                    if (rows > 0)
                    {
                        itemH = (parent.size.y - paddingTop - paddingBottom - (totalRows - 1) * paddingSpacing) / totalRows;
                        itemW = itemH * itemAspectRatio;
                    }
                    else
                    {
                        itemW = (parent.size.x - paddingLeft - paddingRight - (columnsPerRow - 1) * paddingSpacing) / columnsPerRow;
                        itemH = itemW / itemAspectRatio;
                    }
                }
            }
            else
            {
                // Without an aspect ratio, each axis is set on its own, either from its explicit
                // size or by dividing the parent's current extent.
                itemH = rowSize > 0 ? rowSize : (parent.size.y - paddingTop - paddingBottom - (totalRows - 1) * paddingSpacing) / totalRows;
                itemW = columnSize > 0 ? columnSize : (parent.size.x - paddingLeft - paddingRight - (columnsPerRow - 1) * paddingSpacing) / columnsPerRow;
            }

            // The parent is resized to fit exactly. For example, 3 columns by 2 rows of 30 by 20
            // cells, with padding 5 everywhere and spacing 2, give 10 + 4 + 90 = 104 wide and 10 +
            // 2 + 40 = 52 high.
            float width = paddingLeft + paddingRight + (columnsPerRow - 1) * paddingSpacing + columnsPerRow * itemW;
            float height = paddingTop + paddingBottom + (totalRows - 1) * paddingSpacing + totalRows * itemH;

            dummyV2.Set (width, height);
            parent.size = dummyV2;
        }
        else
        {
            // Fixed size: the parent keeps its size and the cells split it.
            itemH = (parent.size.y - paddingTop - paddingBottom - (totalRows - 1) * paddingSpacing) / totalRows;
            itemW = (parent.size.x - paddingLeft - paddingRight - (columnsPerRow - 1) * paddingSpacing) / columnsPerRow;
        }

        parent.ForeachChild (UpdateChildSizeDelegate);
    }

    /// <summary>
    /// Places each element of elemList in its cell, starting from the top-left corner inside the
    /// padding and using itemW and itemH from the last UpdateSize; nothing is resized here.
    /// </summary>
    public override void UpdatePosition ()
    {
        var parent = Rect2D;

        int numChild = elemList.Count;
        // When both counts are zero, these fall to zero and the loops below place nothing, which
        // also avoids a division by zero.
        int totalRows = rows > 0 ? rows : (columns == 0 ? 0 : (elemList.Count + columns - 1) / columns);
        int columnsPerRow = columns > 0 ? columns : (rows == 0 ? 0 : (elemList.Count + rows - 1) / rows);

        if (rows > 0)
        {
            // baseY is the parent's top edge less paddingTop, and baseX is its left edge plus
            // paddingLeft.
            float baseY = parent.position.y + parent.height * (1f - parent.pivot.y) - paddingTop;
            float baseX = parent.position.x - parent.width * parent.pivot.x + paddingLeft;

            float y = baseY;
            for (int j = 0; j < totalRows; ++j)
            {
                float x = baseX;
                for (int i = 0; i < columnsPerRow; ++i)
                {
                    int index = j * columnsPerRow + i;
                    if (index >= numChild)
                        break; // we're done already

                    if (hasLeftToRightOrdering)
                    {
                        // The child's pivot is placed so its rect fills the cell: a cell starting
                        // at x 10 with itemW 30 and pivot.x 0.5 gives position 25, whose left edge
                        // is back at 10.
                        dummyV2.Set (x + itemW * elemList [index].pivot.x, y - itemH * (1f - elemList [index].pivot.y));
                        x += itemW + paddingSpacing;
                    }
                    else
                    {
                        // Column-first order: the row is index % totalRows and the column is index
                        // / totalRows, so with 3 rows, index 4 lands in row 1, column 1.
                        float yy = baseY - (index % totalRows) * (itemH + paddingSpacing);
                        float xx = baseX + (index / totalRows) * (itemW + paddingSpacing);
                        dummyV2.Set (xx + itemW * elemList [index].pivot.x, yy - itemH * (1f - elemList [index].pivot.y));
                    }

                    elemList [index].position = dummyV2;
                    // false is passed for the mesh-update flag.
                    elemList [index].RefreshLayout (false);
                }
                y -= itemH + paddingSpacing;
            }
        }
        else
        { // we should use columnsPerRow for this case
            // With rows derived, cells are always filled row by row and hasLeftToRightOrdering is
            // not consulted.
            float baseY = parent.position.y + parent.height * (1f - parent.pivot.y) - paddingTop;

            float y = baseY;
            for (int j = 0; j < totalRows; ++j)
            {
                float baseX = parent.position.x - parent.width * parent.pivot.x + paddingLeft;
                float x = baseX;
                for (int i = 0; i < columnsPerRow; ++i)
                {
                    int index = j * columnsPerRow + i;
                    if (index >= numChild)
                        break; // we're done already

                    dummyV2.Set (x + itemW * elemList [index].pivot.x, y - itemH * (1f - elemList [index].pivot.y));
                    x += itemW + paddingSpacing;
                    elemList [index].position = dummyV2;
                    elemList [index].RefreshLayout (false);
                }
                y -= itemH + paddingSpacing;
            }
        }
    }

    /// <summary>
    /// Reports true, where the base class reports false.
    /// </summary>
    public override bool IsUpdatingChildren ()
    {
        return true;
    }
}
