/*
 * Configures a building action that a drone carries out: its duration, base cost and reward, and
 * per-instance increments that grow both. GetActionCost and GetActionReward build totals for a
 * given instance number by adding a rounded increment for each product. Each increment is merged
 * into the entry with the same product id, or appended if there is none. GetDroneActionType
 * returns null here; subclasses override it to name their action type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BuildingComponentAsset_DroneClient : BuildingComponentAsset_DroneAction
{
    [Header("Component Specific")]
    public int actionTime;
    public Cost actionCost;
    public bool tutorialFree;
    public List<ProductAmountF> actionCostIncrement;
    public float speedUpCostMultiplier = 1.0f;
    public ProductAsset speedUpCurrency;
    public List<ProductAmount> actionReward;
    public List<ProductAmountF> actionRewardIncrement;

    //=============================================================================================
    public Cost GetActionCost(int iInstance)
    {
        // During an active tutorial, a tutorialFree action keeps only its population-currency
        // costs, sets every other main cost to zero and adds a zero speed-up alternate cost.
        if (tutorialFree && TutorialManager.HasActiveTutorial())
        {
            Cost cost = new Cost { mainCosts = new List<ProductAmount>() };
            for (int i = 0; i < actionCost.mainCosts.Count; ++i)
            {
                if (actionCost.mainCosts[i].product.id == StorageManager.Instance.builderAsset.populationCurrencyProduct.id)
                    cost.mainCosts.Add(actionCost.mainCosts[i]);
                else
                    cost.mainCosts.Add(new ProductAmount(actionCost.mainCosts[i].product, 0));
            }
            cost.alternateCosts.Add(new ProductAmount(GameplayManager.Instance.GetSpeedUpCurrency(), 0));
            return cost;
        }

        Cost realCost = actionCost.Clone();
        foreach (ProductAmountF prodAmount in actionCostIncrement)
        {
            // Example: 0.5 per instance at instance 3 gives 1.5, which rounds to 2. A product
            // whose increment rounds to 0 is skipped.
            int increment = Mathf.RoundToInt(prodAmount.amount * iInstance);
            if (increment == 0)
                continue;

            int iProdCost = realCost.mainCosts.FindIndex(delegate (ProductAmount x)
            {
                return x.product.id == prodAmount.product.id;
            });

            // Products are matched by id, and a product missing from the base cost is appended as
            // a new entry.
            if (iProdCost >= 0)
                realCost.mainCosts[iProdCost].amount += increment;
            else
                realCost.mainCosts.Add(new ProductAmount(prodAmount.product, increment));
        }

        return realCost;
    }

    public List<ProductAmount> GetActionReward(int iInstance)
    {
        List<ProductAmount> realReward = new List<ProductAmount>();
        foreach (ProductAmount prodAmount in actionReward)
        {
            // Rewards are copied into new ProductAmount objects, so adding increments below does
            // not change actionReward.
            realReward.Add(new ProductAmount(prodAmount.product, prodAmount.amount));
        }

        foreach (ProductAmountF prodAmount in actionRewardIncrement)
        {
            int increment = Mathf.RoundToInt(prodAmount.amount * iInstance);
            if (increment == 0)
                continue;

            int iREward = realReward.FindIndex(delegate (ProductAmount x)
            {
                return x.product.id == prodAmount.product.id;
            });

            if (iREward >= 0)
                realReward[iREward].amount += increment;
            else
                realReward.Add(new ProductAmount(prodAmount.product, increment));
        }

        return realReward;
    }

    //=============================================================================================

    #region Implementation of BuildingComponentAsset
    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_DroneClient);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "droneClient";
    }
    #endregion

    /// <summary>
    /// Null means this asset names no drone action type.
    /// </summary>
    public virtual System.Type GetDroneActionType()
    {
        return null;
    }
}
