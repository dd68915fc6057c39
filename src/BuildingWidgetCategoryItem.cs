/*
 * Shows one building category in a list. It fills its icon, name and tutorial id from
 * BuildingWidgetCategoryItemData, and on selection recolours itself and raises an event with the
 * category id.
 */
using DorlaBex.Utils;
using UnityEngine;

public class BuildingWidgetCategoryItem : Gfx2DListItem
{
    public Gfx2DMesh_Sprite selectionMesh;

    public Gfx2DMesh_Sprite categoryIcon;
    public Gfx2DMesh_Sprite categoryStar;
    public Gfx2DMesh_Text categoryName;
    public StringEvent onSelectBuildingCategory = new StringEvent();

    public Color selectedColor;
    public Color unselectedColor;

    /// <summary>
    /// Any other data type leaves the visuals unchanged. The category branch expects a TutorialItem
    /// component on the same object.
    /// </summary>
    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);

        BuildingWidgetCategoryItemData categoryData = itemData as BuildingWidgetCategoryItemData;

        if(categoryData != null)
        {
            categoryIcon.SetSprite(categoryData.category.uiSprite);
            if (categoryName != null)
            {
                categoryName.SetText(categoryData.category.displayName);
            }
            GetComponent<TutorialItem>().itemId = categoryData.category.tutorialId;            
        }
        
    }

    public override void Select(bool bSelect)
    {
        Color color = (bSelect)? selectedColor : unselectedColor;
        // The colour is written only when it differs from the current one.
        if(color != selectionMesh.color)        
            selectionMesh.SetColor(color);
        
        // Deselection only changes the colour. The event fires only on selection and only when the
        // data is a category.
        if(bSelect)
        {
            BuildingWidgetCategoryItemData categoryData = data as BuildingWidgetCategoryItemData;
            if(categoryData != null)
                onSelectBuildingCategory.Invoke(categoryData.category.id);
            
        }
    }
}
