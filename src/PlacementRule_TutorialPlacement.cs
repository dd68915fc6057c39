/// <summary>
/// Tutorial placement rule.
/// </summary>
public class PlacementRule_TutorialPlacement : PlacementRule_Default
{
    #region Constructor

    /// <summary>
    ///     PlacementRule_TutorialPlacement constructor.
    /// </summary>
    public PlacementRule_TutorialPlacement()
    {
    }

    #endregion

    // ------------------------------------------------------------------------
    /// <summary>
    ///     Is the cell valid for placement?
    ///     (GameObject or cellType change).
    /// </summary>
    /// <param name="iRow">Row index.</param>
    /// <param name="iCol">Coloum index.</param>
    public override bool IsValidCell(int iRow, int iCol)
    {
        // Without a tutorial manager, placeholder or building instance, the default rule decides.
        if (TutorialManager.Instance != null)
        {
            BuildingComponent_Tutorial placeHolder = TutorialManager.Instance.GetBuildingInstance(TutorialManager.Instance.buildingPlacementPlaceHolderID.Value);

            if (placeHolder != null)
            {
                BuildingInstance buildingInstance = placeHolder.buildingInstance;

                if (buildingInstance != null)
                {
                    TownMap townMap = GetTownMap();

                    int iCell = iRow * townMap.ColumnsEx + iCol;

                    // Flat cells only, matching the road rules.
                    if (UnityEngine.Mathf.Abs( townMap.m_townMapCells[ iCell ].height ) > 0.01f )
                    {
                        return false;
                    }

                    // So far, a buildingInstance has been successfully retrieved.

                    if (townMap.m_townMapCells[iCell].expansionObject)
                    {
                        // We know there's an expansion object here. Do we know if it's anything specific?
                        if (townMap.m_townMapCells[ iCell ].expansionObject.GetComponent< BuildingComponent_Tutorial >())
                        {                            
                            // The id is compared as text, so ordering is by string, not by number.
                            string tutorialId = townMap.m_townMapCells[iCell].expansionObject.GetComponent<BuildingComponent_Tutorial>().GetTutorialId();

                            // Cells whose tutorial object sorts after the current placeholder id
                            // are not yet unlocked.
                            if (tutorialId.CompareTo(TutorialManager.Instance.buildingPlacementPlaceHolderID.ToString()) > 0)
                            {
                                // The expansion object here is ordered after the placeholder, not a valid cell.
                                return false;
                            }
                        }
                        else
                        {
                            // There's an expansion object but it's not a TutorialBuilding so no point in moving here.
                            return false;
                        }
                    }
                    else
                    {
                        // No expansion object, not a valid block to move.
                        return false;
                    }


                    // We did not return false so the cell is acceptable.
                    return true;
                }
            }
        }

        return (base.IsValidCell(iRow, iCol));
    }
}
