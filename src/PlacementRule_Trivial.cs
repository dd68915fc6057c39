using UnityEngine;

/// <summary>
/// Trivial placement rule does nothing.
/// </summary>
public class PlacementRule_Trivial : PlacementRule
{
    #region Constructor

    /// <summary>
    /// PlacementRule_Trivial constructor.
    /// </summary>
    public PlacementRule_Trivial()
    {
    }

    #endregion

    // ------------------------------------------------------------------------
    /// <summary>
    /// Is the cell valid for placement?
    /// </summary>
    /// <param name="iRow">Row index.</param>
    /// <param name="iCol">Coloum index.</param>
    public override bool IsValidCell(int iRow, int iCol)
    {
        // Every cell is accepted.
        return true;
    }

    // ------------------------------------------------------------------------
    /// <summary>
    /// Should the cell be updated?
    /// </summary>
    /// <param name="iRow">Row index.</param>
    /// <param name="iCol">Coloum index.</param>
    public override bool IsUpdatingCell(int iRow, int iCol)
    {
        // No cell is ever refreshed or relinked under this rule.
        return false;
    }

    // ------------------------------------------------------------------------
    /// <summary>
    /// Should the cell links be updated?
    /// </summary>
    /// <returns><c>true</c>, if updating cell links, <c>false</c> otherwise.</returns>
    /// <param name="iRow">Row index.</param>
    /// <param name="iCol">Coloum index.</param>
    public override bool IsUpdatingLinksCell(int iRown, int iCol)
    {
        return false;
    }
}
