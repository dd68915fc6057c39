/// <summary>
/// Tutorial Production advanced placement rule.
/// </summary>
public class PlacementRule_TutorialProdAdvanced : PlacementRule_Default
{
    #region Constructor
    public PlacementRule_TutorialProdAdvanced()
    {
    }
    #endregion
    // ------------------------------------------------------------------------

    public override bool IsValidCell(int iRow, int iCol)
    {
        // Same logic as the tutorial placement rule, but keyed on the advanced production
        // placeholder id.
        if (TutorialManager.Instance != null)
        {
            BuildingComponent_Tutorial placeHolder = TutorialManager.Instance.GetBuildingInstance(TutorialManager.Instance.buildingAdvProdPlaceHolderID.Value);
            if (placeHolder != null)
            {
                BuildingInstance buildingInstance = placeHolder.buildingInstance;
                if (buildingInstance != null)
                {
                    TownMap townMap = GetTownMap();
                    int iCell = iRow * townMap.ColumnsEx + iCol;
                    if (UnityEngine.Mathf.Abs(townMap.m_townMapCells[iCell].height) > 0.01f)
                    {
                        return false;
                    }

                    // So far, a buildingInstance has been successfully retrieved.

                    if (townMap.m_townMapCells[iCell].expansionObject)
                    {
                        // We know there's an expansion object here. Do we know if it's anything specific?
                        if (townMap.m_townMapCells[iCell].expansionObject.GetComponent<BuildingComponent_Tutorial>())
                        {
                            string tutorialId = townMap.m_townMapCells[iCell].expansionObject.GetComponent<BuildingComponent_Tutorial>().GetTutorialId();

                            // Text comparison; cells whose tutorial id sorts after the placeholder
                            // are refused.
                            if (tutorialId.CompareTo(TutorialManager.Instance.buildingAdvProdPlaceHolderID.ToString()) > 0)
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

        // Outside the tutorial step the default placement rule applies.
        return (base.IsValidCell(iRow, iCol));
    }
}
