/*
 * List-item data holding a current amount and a required amount. The base class returns empty
 * defaults for the product accessors. Two subclasses back those accessors with a ProductAsset or a
 * VehicleAsset. In both subclasses a negative amount means reading the live count on each
 * GetProductAmount call: products query StorageManager and vehicles query SupplyManager.
 */
using UnityEngine;

public class ItemWithAmountItemData : Gfx2DListItemData
{
    public int amount;
    public int reqAmount;
    public bool showItemName = true;
    public int colorIdx;

    public ItemWithAmountItemData() { }

    public ItemWithAmountItemData(int _amount, int _reqAmount = 0)
    {
        amount = _amount;
        // reqAmount is 0 when the caller omits it.
        reqAmount = _reqAmount;
    }

    public virtual int GetProductAmount()
    {
        return amount;
    }

    public virtual Sprite GetProdutUiSprite()
    {
        return null;
    }

    public virtual bool HasProduct()
    {
        return false;
    }

    public virtual string GetProductDisplayName()
    {
        return string.Empty;
    }
}

public class ProductAmountListItemData : ItemWithAmountItemData
{
    public ProductAsset product;

    public ProductAmountListItemData() { }

    public ProductAmountListItemData(ProductAsset _product, int _amount, int _reqAmount = 0) : base(_amount, _reqAmount)
    {
        product = _product;
    }

    public ProductAmountListItemData(ProductAmount productAmount, int _reqAmount = 0) :
        base(productAmount != null ? productAmount.amount : 0, _reqAmount)
    {
        product = productAmount != null ? productAmount.product : null;
    }

    public override int GetProductAmount()
    {
        // For example, an amount of -1 returns whatever is stored at call time, while 0 or more
        // returns the fixed value.
        return amount < 0 ? StorageManager.Instance.GetStoredAmount(product) : base.GetProductAmount();
    }

    public override Sprite GetProdutUiSprite()
    {
        return product != null ? product.uiSprite : null;
    }

    public override bool HasProduct()
    {
        return product != null;
    }

    public override string GetProductDisplayName()
    {
        return product != null ? product.displayName : string.Empty;
    }
}

public class VehicleAmountListItemData : ItemWithAmountItemData
{
    public VehicleAsset product;

    public VehicleAmountListItemData() {}

    public VehicleAmountListItemData(VehicleAsset _product, int _amount, int _reqAmount = 0) : base(_amount, _reqAmount)
    {
        this.product = _product;
    }

    /// <summary>
    /// The quest's current and total counts become amount and reqAmount. The other fields keep
    /// their defaults.
    /// </summary>
    public VehicleAmountListItemData(QuestVehicleItemData questData)
    {
        this.product = questData.vehicleAsset;
        this.amount = questData.currentCount;
        this.reqAmount = questData.totalCount;
    }

    public override int GetProductAmount()
    {
        // A negative amount counts the vehicles live; any other value is returned unchanged.
        return amount < 0 ? SupplyManager.Instance.CountVehicles(product) : base.GetProductAmount();
    }

    public override Sprite GetProdutUiSprite()
    {
        return product != null ? product.visualAsset.sprite : null;
    }

    public override bool HasProduct()
    {
        return product != null;
    }

    public override string GetProductDisplayName()
    {
        return product != null ? product.vehicleName : string.Empty;
    }
}
