/// <summary>
/// Strategy objects that a product uses for storage, amount and consumption queries. The base class
/// stores through StorageManager when CanStore allows it, reports storage amounts only when
/// RequiresStorage is true, and subtracts consumed units only for consumable products. Subclasses
/// change these rules for ingredients, processed and construct products, hero items and population,
/// while Currency keeps every default.
/// </summary>
public class ProductBehavior
{
    public virtual bool CanStore(ProductAsset product, int amount)
    {
        return true;
    }

    public virtual bool RequiresStorage()
    {
        return false;
    }

    /// <summary>
    /// When CanStore fails the amount is dropped without notice.
    /// </summary>
    public virtual void Store(ProductAsset product, int amount)
    {
        if (CanStore(product, amount))
            StorageManager.Instance.StoreProduct(product, amount, false);
    }

    public virtual bool IsHeroProduct()
    {
        return false;
    }

    public virtual bool IsProcessedProduct()
    {
        return false;
    }

    public virtual int GetAmount(ProductAsset product)
    {
        return StorageManager.Instance.GetStorageItemAmount(product);
    }

    /// <summary>
    /// Products that need no storage report 0 here even though GetAmount still reads the stored
    /// amount.
    /// </summary>
    public virtual int GetStorageAmount(ProductAsset product)
    {
        return RequiresStorage() ? StorageManager.Instance.GetStorageItemAmount(product) : 0;
    }

    /// <summary>
    /// Non-consumable products keep their amount, but storage data is still serialized.
    /// </summary>
    public virtual void ConsumeProduct(ProductAsset product, int amount)
    {
        var storageProduct = StorageManager.Instance.GetStorageProductAmount(product);
        if (product.consumable)
            storageProduct.amount -= amount;

        StorageManager.Instance.SerializeStorageData(product);
    }
}

public class ProductBehavior_Currency : ProductBehavior
{
}

public class ProductBehavior_Ingredient : ProductBehavior
{
    public override bool CanStore(ProductAsset product, int amount)
    {
        // Free space must cover the whole amount: 10 free and 10 requested stores, 11 requested
        // does not.
        return StorageManager.Instance.GetAvailableStorageSpace() >= amount;
    }

    public override bool RequiresStorage()
    {
        return true;
    }
}

/// <summary>
/// Inherits the ingredient storage rules and only marks itself as processed.
/// </summary>
public class ProductBehavior_Processed : ProductBehavior_Ingredient
{
    public override bool IsProcessedProduct()
    {
        return true;
    }
}

public class ProductBehavior_HeroItem : ProductBehavior
{
    public override bool IsHeroProduct()
    {
        return true;
    }

    public override int GetStorageAmount(ProductAsset product)
    {
        return 0;
    }

    public override int GetAmount(ProductAsset product)
    {
        return StorageManager.Instance.GetActiveHeroesAmount(product);
    }

    /// <summary>
    /// Subtracts the full amount from every active hero, so three heroes each lose amount, and the
    /// consumable flag is not checked.
    /// </summary>
    public override void ConsumeProduct(ProductAsset product, int amount)
    {
        foreach (HeroActor hero in StorageManager.Instance.activeHeroes)
        {
            hero.UpdateAmount(product, -amount);
        }
    }
}

/// <summary>
/// Same storage rules as Ingredient, kept as a separate class.
/// </summary>
public class ProductBehavior_Construct : ProductBehavior
{
    public override bool CanStore(ProductAsset product, int amount)
    {
        return StorageManager.Instance.GetAvailableStorageSpace() >= amount;
    }

    public override bool RequiresStorage()
    {
        return true;
    }
}


/// <summary>
/// Population is never stored or consumed; its amount is the crowd cap from CharacterManager.
/// </summary>
public class ProductBehavior_Population : ProductBehavior
{
    public override void Store(ProductAsset product, int amount)
    {
        // nothing
    }

    public override int GetAmount(ProductAsset product)
    {
        return CharacterManager.Instance.GetCrowdCap();
    }

    public override void ConsumeProduct(ProductAsset product, int amount)
    {
    }

    public override int GetStorageAmount(ProductAsset product)
    {
        return 0;
    }
}
