/*
 * Carries the values shown by one building-item state. Null or empty fields hide the matching
 * element.
 */
using UnityEngine;

public class BuildingWidgetBuildingItemStateData
{    
    public string TitleString;
    public ItemWithAmountItemData Cost;

    public ItemWithAmountItemData Requirement;
    public ItemWithAmountItemData Reward;
    public string RestrictionString;

    public string UnlockString;
    public Sprite IconSprite;
}
