/*
 * List entry for one product of the current production building, showing either an available or a
 * locked icon. Its item index identifies the product within the parent ProductionHud's building
 * data. SetItem passes any tutorial id to the TutorialItem and then calls RefreshContent.
 * RefreshContent picks the icon and makes only unlocked products draggable.
 */
using UnityEngine;

/// <summary>
/// Adds nothing to the base data. The product is found from the item index alone.
/// </summary>
public class ProductionProductItemData : Gfx2DListItemData
{
    public ProductionProductItemData()
    {

    }
}

public class ProductionProductItem : Gfx2DListItem
{
    #region Public Properties
    public Gfx2DMesh_Sprite productIconAvailable;
    public Gfx2DMesh_Sprite productIconLocked;
    #endregion Public Properties

    #region Private Properties

    private ProductionHud _hud;
    public ProductionHud Hud
    {
        get
        {
            if (_hud == null)
            {
                _hud = gameObject.FindFirstParentWithComponent<ProductionHud>();
            }
            return _hud;
        }
    }

    public bool IsLocked
    {
        // Queried again on every read, so it reflects the building's current lock state.
        get { return Hud.BuildingData.IsProductLocked(data.itemIndex); }
    }

    #endregion Private Properties

    #region Public Methods

    public void SetProductIcons(Sprite sprite)
    {
        // Both icons are hidden first so that exactly one ends up shown.
        productIconAvailable.gameObject.SetActive(false);
        productIconLocked.gameObject.SetActive(false);
        if (IsLocked)
        {
            productIconLocked.gameObject.SetActive(true);
            productIconLocked.SetSprite(sprite);
        }
        else
        {
            productIconAvailable.gameObject.SetActive(true);
            productIconAvailable.SetSprite(sprite);
        }
    }

    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);

        ProductAsset product = Hud.BuildingData.GetProduct(data.itemIndex);
        // Only products whose tutorial id differs from the default pass it to this object's
        // TutorialItem.
        if (product != null && product.tutorialID.Value != DynamicEnum<TEnumTypeTutorialItemId>.DefaultValue)
        {
            TutorialItem item = gameObject.GetComponent<TutorialItem>();
            if (item != null)
            {
                // Toggling the object off and on around the assignment makes Unity run the disable
                // and enable handlers again with the new id, provided the object was active.
                gameObject.SetActive(false);
                item.itemId = product.tutorialID;
                gameObject.SetActive(true);
            }
        }
        RefreshContent();
    }

    /// <summary>
    /// True when storage can cover the main costs of cooking this entry's product.
    /// </summary>
    private bool IsAvailable()
    {
        BuildingComponentAsset_ProdAdvanced prodAdvAsset = Hud.BuildingData.GetAsset();
        ProductAsset product = Hud.BuildingData.GetProduct(data.itemIndex);

        Cost prodCost = prodAdvAsset.GetCookingCost(product);
        return StorageManager.Instance.CanAfford(prodCost.mainCosts);
    }

    public override void RefreshContent()
    {
        if (Hud.BuildingData == null)
        {
            // With no building data, the method asserts and returns early, leaving the icons and
            // drag state unchanged.
            Util.Assert(false, "No BuildingData set!");
            return;
        }

        BuildingComponentAsset_ProdAdvanced prodAdvAsset = Hud.BuildingData.GetAsset();
        ProductAsset product = Hud.BuildingData.GetProduct(data.itemIndex);
        Util.Assert(product != null, "ProductAsset " + data.itemIndex + " does not exist in current Building!");

        SetProductIcons(product.uiSprite);

        // Locked products cannot be dragged.
        isDraggable = !IsLocked;
    }
    #endregion Public Methods
}
