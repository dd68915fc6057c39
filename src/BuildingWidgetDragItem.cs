/*
 * Shows the icon of the item being dragged, taken from a building's sprite or, failing that, an
 * available product's sprite.
 */
using UnityEngine;

public class BuildingWidgetDragItem : Gfx2DListItem
{
    public Gfx2DMesh_Sprite buildingIcon;
    
    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);

        BuildingWidgetBuildingItemData buildingItemData = itemData as BuildingWidgetBuildingItemData;

        // Building data takes precedence. Any other data type leaves the icon unchanged.
        if (buildingItemData != null)
        {
            buildingIcon.SetSprite(buildingItemData.building.uiSprite);
            return;
        }

        AvailableProductListItemData productItemData = itemData as AvailableProductListItemData;        
        if (productItemData != null)        
            buildingIcon.SetSprite(productItemData.productData.product.uiSprite);        
    }
}
