/*
 * Shows one building in the build menu. SetItem reads the building's build cost and reward at cost
 * index 0. A population-currency entry in those lists picks one of two inspector-assigned forms,
 * and the method fills a BuildingWidgetBuildingItemStateData for that form. The statistics counts,
 * the level limit and BuildingManager's requirement check decide whether the form shows its
 * available or its locked state, and what count and unlock text appear. SetState must run before
 * anything touches currentBuildingItem, and SetItem keeps that order. The canBuild flag it leaves
 * behind is what CanBuild reports afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Says which form the item shows: a population cost, a population reward, or neither.
/// </summary>
public enum BuildingWidgetBuildingItemFormEnum
{
    REQUIRES_POPULATION,
    REWARDS_POPULATION,
    NONE
}

public class BuildingWidgetBuildingItem : Gfx2DListItem
{
    /// <summary>
    /// Written only by SetState and read by SetItem to decide whether the requirement or the reward
    /// is filled in.
    /// </summary>
    public BuildingWidgetBuildingItemFormEnum itemState;

    /// <summary>
    /// Points at one of the two forms below and is chosen by SetState, so it is only valid after
    /// SetItem has run.
    /// </summary>
    [HideInInspector]
    public BuildingWidgetBuildingItemForm currentBuildingItem;

    public BuildingWidgetBuildingItemForm BuildingItemRequiresPopulation;
    public BuildingWidgetBuildingItemForm BuildingItemRewardsPopulation;


    bool m_bSelected;
    bool canBuild = false;

    /// <summary>
    /// Null when the main object has no top bar, so the zero-coin placeholder entries in SetItem
    /// can carry a null product.
    /// </summary>
    private ProductAsset coinsProduct { get { return MainGameObject.Instance.topBar == null ? null : MainGameObject.Instance.topBar.coinsAsset; } }

    public bool CanBuild()
    {
        return canBuild;
    }

    /// <summary>
    /// Walks the build restrictions and, for the first one that applies, builds a short requirement
    /// label. A restriction applies only while this building's own construct count is below its
    /// maxAllowedCount. For example, a building with 1 construction and a restriction of
    /// maxAllowedCount 2 and minRequiredCount 3 on a category with 1 finished building yields "3x "
    /// plus the category's display name. If no restriction applies, the result stays "Ok".
    /// </summary>
    private string GetBuildingRequirement(BuildingComponentAsset_Build buildAsset)
    {
        string strMessage = "Ok";
        BuildingWidgetBuildingItemData buildingData = data as BuildingWidgetBuildingItemData;
        int nCrtCount = Statistics.GetBuildingCount(buildingData.building.id, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.construct);
        int nRestrict = buildAsset.buildingRestrictions.Count;
        for (int i = 0; i < nRestrict; ++i)
        {
            if (nCrtCount < buildAsset.buildingRestrictions[i].maxAllowedCount)
            {
                int nFinalCount = 0;
                int nBuiltCount = 0;
                string strBuildingName = string.Empty;

                // A restriction names either one building or a whole category, and the counts are
                // taken from the matching statistics call.
                if (buildAsset.buildingRestrictions[i].building == null) // is a category
                {
                    strBuildingName = buildAsset.buildingRestrictions[i].category.id;
                    nFinalCount = Statistics.GetBuildingCountInCategory(strBuildingName, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.construct);
                    nBuiltCount = Statistics.GetBuildingCountInCategory(strBuildingName, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.finish);
                    // The id is needed for the statistics lookup, and only afterwards is the name
                    // replaced by the display name used in the message.
                    strBuildingName = buildAsset.buildingRestrictions[i].category.displayName;
                }
                else
                {
                    strBuildingName = buildAsset.buildingRestrictions[i].building.id;
                    nFinalCount = Statistics.GetBuildingCount(strBuildingName, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.construct);
                    nBuiltCount = Statistics.GetBuildingCount(strBuildingName, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.finish);
                    strBuildingName = buildAsset.buildingRestrictions[i].building.displayName;
                }

                // The minimum is checked against finished buildings, while the maximum below is
                // checked against started constructions. A negative limit switches that check off.
                if (buildAsset.buildingRestrictions[i].minRequiredCount >= 0 && nBuiltCount < buildAsset.buildingRestrictions[i].minRequiredCount)
                {
                    strMessage = buildAsset.buildingRestrictions[i].minRequiredCount.ToString() + "x " + strBuildingName;
                    break;
                }
                else if (buildAsset.buildingRestrictions[i].maxRequiredCount >= 0 && nFinalCount > buildAsset.buildingRestrictions[i].maxRequiredCount)
                {
                    strMessage = "MAX " + strBuildingName;
                    break;
                }
                else
                {
                    // Returns at once for the first applicable restriction that is neither short
                    // of its minimum nor over its maximum, so later restrictions are not examined.
                    return "???";
                }
            }
        }
        return strMessage;
    }

    /// <summary>
    /// Rebuilds the whole item from new list data. The data must be a
    /// BuildingWidgetBuildingItemData with a building set.
    /// </summary>
    public override void SetItem(Gfx2DListItemData itemData)
    {        
        base.SetItem(itemData);

        BuildingWidgetBuildingItemData itemData_ = itemData as BuildingWidgetBuildingItemData;

        BuildingComponentAsset_Build buildAssetComp = itemData_.building.GetSubAsset<BuildingComponentAsset_Build>();
        int currentCost = 0;
        List<ProductAmount> mainCosts = new List<ProductAmount>();
        List<ProductAmount> rewardAmount = new List<ProductAmount>();
        // A building without a build component gets zero-coin placeholder cost and reward lists,
        // so the population lookups below find nothing and the item falls to NONE.
        if(buildAssetComp == null)
        {
            mainCosts = new List<ProductAmount>() { new ProductAmount(coinsProduct, 0) };
            rewardAmount = new List<ProductAmount>() { new ProductAmount(coinsProduct, 0) };
        }
        else
        {
            mainCosts = buildAssetComp.GetActionCost(currentCost).mainCosts;
            rewardAmount = buildAssetComp.GetActionReward(currentCost);
        }

        // A population cost takes priority. The reward list is searched only when no cost entry is
        // in the population currency.
        int requiresPopulation = mainCosts.FindIndex(x => x.product != null && x.product.id == StorageManager.Instance.builderAsset.populationCurrencyProduct.id);

        if (requiresPopulation != -1)
        {
            SetState(BuildingWidgetBuildingItemFormEnum.REQUIRES_POPULATION);
        }
        else
        {
            requiresPopulation = rewardAmount.FindIndex(x => x.product != null && x.product.id == StorageManager.Instance.builderAsset.populationCurrencyProduct.id);
            if (requiresPopulation != -1)
            {
                SetState(BuildingWidgetBuildingItemFormEnum.REWARDS_POPULATION);
            }
            else
            {
                SetState(BuildingWidgetBuildingItemFormEnum.NONE);
            }
        }
        // The names are built from the building id, and the two state objects get the id appended
        // to their current names.
        name = "Building_" + itemData_.building.id;
        currentBuildingItem.AvailableState.name += "_" + itemData_.building.id;
        currentBuildingItem.LockedState.name += "_" + itemData_.building.id; 

        // Both counts stay at -1 without a build component. GetUnlockString treats a negative
        // maximum as no limit.
        int nMaxCount = -1;
        int nCrtCount = -1;
        if (buildAssetComp != null)
        {
            // The current count is constructions minus clearances. For example, 5 built and 2
            // cleared gives 3, shown as "3 / 4" when the level limit is 4.
            nCrtCount = Statistics.GetBuildingCount(itemData_.building.id, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.construct);
            nMaxCount = buildAssetComp.GetMaximumCountAtLevel(itemData_.building, GameplayManager.Instance.player.CurrentLevel);
            nCrtCount -= Statistics.GetBuildingCount(itemData_.building.id, -1, -1, LevelManager.Instance.CurrentMapId, Statistics.BuildingOpType.clear);
        }

        // The tutorial hook is unregistered before its id is changed and then registered again, so
        // a reused item is not left under its old building's id.
        TutorialItem tutorialItem = GetComponent<TutorialItem>();
        if (tutorialItem != null)
        {
            tutorialItem.Unregister();
            tutorialItem.itemId = itemData_.building.tutorialId;
            tutorialItem.RegisterItem(true);
        }

        BuildingWidgetBuildingItemStateData newItemData = new BuildingWidgetBuildingItemStateData();
        

        List<ProductAmount> itemResource = mainCosts;
        newItemData.TitleString = itemData_.building.displayName;
        // The first cost entry is shown as the main cost, whatever product it is.
        newItemData.Cost = GetProductAmountAt(itemResource, 0);
        newItemData.IconSprite = itemData_.building.uiSprite;
        switch(itemState)
        {
            case BuildingWidgetBuildingItemFormEnum.REQUIRES_POPULATION:
                newItemData.Requirement = GetProductAmountAt(itemResource, StorageManager.Instance.builderAsset.populationCurrencyProduct);
                break;
            case BuildingWidgetBuildingItemFormEnum.REWARDS_POPULATION:
                newItemData.Reward = GetProductAmountAt(rewardAmount, StorageManager.Instance.builderAsset.populationCurrencyProduct);
                break;
            case BuildingWidgetBuildingItemFormEnum.NONE:
                break;
        }        
        
        // Lockedness comes only from BuildingManager's requirement check. The count limit only
        // changes the unlock text.
        bool bLocked = !BuildingManager.Instance.CheckRequirements(itemData_.building);
        
        canBuild = !bLocked;
        // Dragging is allowed when no tutorial is running, or when this item carries a tutorial id
        // other than the enum's default.
        isDraggable = !TutorialManager.HasActiveTutorial() || (tutorialItem != null && tutorialItem.itemId.Value != DynamicEnum<TEnumTypeTutorialItemId>.DefaultValue);

        if (buildAssetComp != null)
        {
            newItemData.RestrictionString = nCrtCount + " / " + nMaxCount;
            // GetUnlockString is called only when the item cannot be built, so its bLocked
            // argument is always true from here.
            newItemData.UnlockString = canBuild ? string.Empty : GetUnlockString(nMaxCount, nCrtCount, bLocked, buildAssetComp);
        }
        else
        {
            newItemData.RestrictionString = string.Empty;
            newItemData.UnlockString = string.Empty;
        }



        // The widget state is set before the data, because SetItemData writes into whichever state
        // object SetWidgetState made current.
        currentBuildingItem.SetWidgetState(canBuild? BuildingWidgetBuildingItemStatesEnum.AVAILABLE : BuildingWidgetBuildingItemStatesEnum.LOCKED);
        currentBuildingItem.SetItemData(newItemData);

        // The new-building flag is read before the hud is told the building was viewed, so the
        // marker shows once for this fill.
        currentBuildingItem.SetNewBuilding(MainGameObject.Instance.hudObject.IsNewBuilding(itemData_.building));
        MainGameObject.Instance.hudObject.NewBuildingViewed(itemData_.building);
    }

    public override void RefreshContent() { }

    private void SetUpForRoad()
    {
    }

    /// <summary>
    /// Builds the locked-item hint. When a non-negative limit is reached, it names the next level
    /// returned by GetNextLevel, or says "Maximum reached" if that level is negative and the item
    /// is locked. For example, a limit of 3 with 3 built and a next level of 12 gives "Unlocks at
    /// level 12". Below the limit, a locked item shows the first unmet restriction plus "
    /// required". Any other case returns the "**" placeholder.
    /// </summary>
    string GetUnlockString(int maxCount, int crtCount, bool bLocked, BuildingComponentAsset_Build buildAssetComp)
    {
        string message = "**";
        if (maxCount <= crtCount && maxCount >= 0)
        {
            int crtLevel = GameplayManager.Instance.player.CurrentLevel;
            int nHighestLevel = buildAssetComp.GetNextLevel(crtLevel);
            if (nHighestLevel < 0)
            {
                if (bLocked)
                {
                    message = "Maximum reached";
                }
            }
            else
            {
                message = "Unlocks at level " + nHighestLevel;
            }
        }
        else if (bLocked)
        {
            message = GetBuildingRequirement(buildAssetComp) + " required";
        }
        return message;
    }

    /// <summary>
    /// Returns an empty entry for an empty list. Otherwise index must be within the list. The
    /// required amount comes from the list and the held amount from storage.
    /// </summary>
    ItemWithAmountItemData GetProductAmountAt(List<ProductAmount> productList, int index)
    {
        ProductAmountListItemData newItemData = new ProductAmountListItemData();
        
        if (productList.Count == 0)
            return newItemData;

        newItemData.product = productList[index].product;
        newItemData.reqAmount = productList[index].amount;
        newItemData.amount = StorageManager.Instance.GetStorageProductAmount(productList[index].product).amount;

        return newItemData;
    }

    /// <summary>
    /// Matches by product id. With no match, the entry keeps its default fields.
    /// </summary>
    ItemWithAmountItemData GetProductAmountAt(List<ProductAmount> productList, ProductAsset assetToLookFor)
    {
        ProductAmountListItemData newItemData = new ProductAmountListItemData();

        ProductAmount productAmount = productList.Find(x => x.product.id == assetToLookFor.id);
        if (productAmount != null)
        {
            newItemData.product = productAmount.product;
            newItemData.reqAmount = productAmount.amount;
            newItemData.amount = StorageManager.Instance.GetStorageProductAmount(productAmount.product).amount;
        }

        return newItemData;
    }

    /// <summary>
    /// Switches the visible form, keeping exactly one of the two forms active. NONE reuses the
    /// rewards form, which receives no Reward data in that case.
    /// </summary>
    void SetState(BuildingWidgetBuildingItemFormEnum newState)
    {
        itemState = newState;

        switch (itemState)
        {
            case BuildingWidgetBuildingItemFormEnum.REQUIRES_POPULATION:
                currentBuildingItem = BuildingItemRequiresPopulation;
                BuildingItemRequiresPopulation.gameObject.SetActive(true);
                BuildingItemRewardsPopulation.gameObject.SetActive(false);
                break;
            case BuildingWidgetBuildingItemFormEnum.REWARDS_POPULATION:
                currentBuildingItem = BuildingItemRewardsPopulation;
                BuildingItemRewardsPopulation.gameObject.SetActive(true);
                BuildingItemRequiresPopulation.gameObject.SetActive(false);
                break;
            case BuildingWidgetBuildingItemFormEnum.NONE:
                currentBuildingItem = BuildingItemRewardsPopulation;
                BuildingItemRewardsPopulation.gameObject.SetActive(true);
                BuildingItemRequiresPopulation.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Meant to be started as a coroutine. It waits for the end of the frame before refreshing the
    /// layout, so the refresh sees this frame's content changes.
    /// </summary>
    public IEnumerator CoRefreshLayout()
    {
        yield return new WaitForEndOfFrame();
        Rect2D.RefreshLayout();
    }

    public override void Select(bool bSelect)
    {
        m_bSelected = bSelect;        
    }
}
