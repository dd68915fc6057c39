/*
 * Holds the product value types used for rewards, costs and saved data. ProductAmount pairs a
 * product with a count and saves to a compact text form: "id=amount" for one item, with each item
 * followed by a comma in a list. Loading resolves ids through LevelManager's builder asset and
 * drops entries whose id matches no product.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class ProductAmount
{
    public ProductAsset product;
    public int amount;

    public ProductAmount()
    {
    }

    public ProductAmount(ProductAsset _product, int _amount)
    {
        product = _product;
        amount = _amount;
    }

    public override string ToString()
    {
        string str = string.Empty;

        str = "Product Amount: " + product.id + " - " + amount;

        return str;
    }

    /// <summary>
    /// Zero counts as a valid amount; only a missing product or a negative amount fails.
    /// </summary>
    public bool IsValid()
    {
        return product != null && amount >= 0;
    }

    /// <summary>
    /// Returns null for a missing product or a negative factor. Mathf.RoundToInt rounds halves to
    /// even, so 10 × 0.25 = 2.5 gives 2.
    /// </summary>
    public ProductAmount NewByMul(float factor)
    {
        if (product == null || factor < 0f)
        {
            return null;   //invalid values
        }

        return new ProductAmount
        {
            product = product,
            amount = Mathf.RoundToInt(amount * factor)
        };
    }


    public static ProductAmount CreateProductAmount(ProductAsset product, int amount)
    {
        return new ProductAmount(product, amount);
    }

    public ProductAmount Clone()
    {
        return new ProductAmount(product, amount);
    }


    /// <summary>
    /// A missing product saves as an empty id, for example "=5".
    /// </summary>
    public string SaveToString()
    {
        return (((product == null) ? string.Empty : product.id) + "=" + amount);
    }

    public void LoadFromString(string str)
    {
        string[] strBldItemParams = str.Split('=');
        if (strBldItemParams.Length < 1) //productId may be empty string
        {
            this.product = null;
            this.amount = 0;
        }
        else
        {
            this.product = LevelManager.Instance.builderAsset.GetProductById(strBldItemParams[0]);
            // A string without "=" loads with amount 0.
            this.amount = (strBldItemParams.Length < 2) ? 0 : strBldItemParams[1].ParseInt();
        }
    }

    public static string SaveListToString(List<ProductAmount> productList)
    {
        string str = string.Empty;
        int listLength = productList.Count;

        for (int i = 0; i < listLength; ++i)
        {
            // Every item is followed by a comma, so wood=5 and stone=2 save as "wood=5,stone=2,".
            str += (productList[i].SaveToString() + ",");
        }
        return str;
    }

    public static List<ProductAmount> LoadListFromString(string str)
    {
        List<ProductAmount> productList = new List<ProductAmount>();

        string[] strBldItems = str.Split(',');
        int listLength = strBldItems.Length;

        for (int i = 0; i < listLength; ++i)
        {
            ProductAmount newProd = new ProductAmount();
            newProd.LoadFromString(strBldItems[i]);

            // Keeps only pieces whose id resolves to a product, so unknown ids are dropped.
            if (newProd.product != null)
            {
                productList.Add(newProd);
            }
        }

        return productList;
    }
}

[Serializable]
public class ProductRange
{
    public ProductAsset product;

    public int minAmount = 0;
    public int maxAmount = 0;

    public float weight = 1f;

    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, so the +1 makes maxAmount
    /// reachable; min 2 and max 5 yields 2 through 5. If max is below min, it returns min.
    /// </summary>
    public int GetAmount()
    {
        if (maxAmount < minAmount)
        {
            return minAmount;
        }

        return UnityEngine.Random.Range(minAmount, maxAmount + 1);
    }
}

[Serializable]
public class ProductInfo
{
    public string productId;
    public int amount;
    public double startTime;

    public ProductInfo()
    {
    }

    public ProductInfo(ProductAmount prodAmount, double _time)
    {
        // Null-tolerant: a missing ProductAmount or product gives an empty id and an amount of 0.
        productId = prodAmount == null ? string.Empty : prodAmount.product == null ? string.Empty : prodAmount.product.id;
        amount = prodAmount == null ? 0 : prodAmount.product == null ? 0 : prodAmount.amount;
        startTime = _time;
    }
}

[Serializable]
public class ProductWithDuration
{
    public ProductAsset productAsset;
    public int duration;
}
