/*
 * Holds cost data for products: a float product/amount pair, and a Cost made of a main list and an
 * alternate list of ProductAmount entries. Cost can be copied entry by entry, scaled by a factor,
 * and merged with another Cost, always into a new Cost.
 */
using System;
using System.Collections.Generic;

// pair of product+amount, f - means float (ingame currency values can be floats)
[Serializable]
public class ProductAmountF
{
    public ProductAsset product;
    public float amount;

    public ProductAmountF()
    {
    }

    public ProductAmountF( ProductAsset _product, float _amount )
    {
        this.product = _product;
        this.amount = _amount;
    }

}

/// <summary>
/// Keeps the main and alternate lists apart, and every operation below handles the two lists
/// separately.
/// </summary>
[Serializable]
public class Cost
{
    public List<ProductAmount> mainCosts = new List<ProductAmount>();
    public List<ProductAmount> alternateCosts = new List<ProductAmount>();

    public Cost()
    {
    }

    public Cost Clone()
    {
        Cost copy = new Cost();
        copy.CopyFrom(this);
        return copy;
    }

    public void CopyFrom( Cost other )
    {
        // Assigns fresh lists instead of clearing the old ones, so any list this Cost held before
        // is left untouched for whoever else references it.
        alternateCosts = new List<ProductAmount>();
        foreach ( ProductAmount prodAmount in other.alternateCosts )
        {
            alternateCosts.Add( prodAmount.Clone() );
        }
        mainCosts = new List<ProductAmount>();
        foreach ( ProductAmount prodAmount in other.mainCosts )
        {
            mainCosts.Add( prodAmount.Clone() );
        }
    }

    /// <summary>
    /// Returns a new Cost whose entries come from NewByMul on each entry of both lists; the input
    /// cost's lists are not modified.
    /// </summary>
    public static Cost operator *( Cost cost, float f )
    {
        Cost newCost = new Cost();

        newCost.alternateCosts = new List<ProductAmount>();
        foreach ( ProductAmount prodAmount in cost.alternateCosts )
        {
            newCost.alternateCosts.Add( prodAmount.NewByMul( f ) );
        }

        newCost.mainCosts = new List<ProductAmount>();
        foreach ( ProductAmount prodAmount in cost.mainCosts )
        {
            newCost.mainCosts.Add( prodAmount.NewByMul( f ) );
        }

        return newCost;
    }

    public static Cost operator +( Cost cost1, Cost cost2 )
    {
        // Starts from a clone of cost1, so the entries of cost2 are added to that copy and not to
        // cost1's own lists.
        Cost resultCost = cost1.Clone();

        foreach ( ProductAmount prodAmount in cost2.alternateCosts )
        {
            // Merges by product id: if cost1 has {A:2} and cost2 has {A:3, B:1}, the result is
            // {A:5, B:1}. Find returns the first match, so when cost1 has the same id twice, only
            // the first entry grows.
            ProductAmount prodAmoutOut = resultCost.alternateCosts.Find( ( ProductAmount x ) => x.product.id == prodAmount.product.id );
            if ( prodAmoutOut != null )
            {
                prodAmoutOut.amount += prodAmount.amount;
            }
            else
            {
                resultCost.alternateCosts.Add( prodAmount.Clone() );
            }
        }

        foreach ( ProductAmount prodAmount in cost2.mainCosts )
        {
            ProductAmount prodAmoutOut = resultCost.mainCosts.Find( ( ProductAmount x ) => x.product.id == prodAmount.product.id );
            if ( prodAmoutOut != null )
            {
                prodAmoutOut.amount += prodAmount.amount;
            }
            else
            {
                resultCost.mainCosts.Add( prodAmount.Clone() );
            }
        }

        return resultCost;
    }

}
