/*
 * Runs a multi-slot cooking building. Products are started in slots, paid either with their normal
 * cost or with what is in stock plus an alternate payment. Each product is tracked by its start
 * time, can be sped up, and is collected into storage, while staff XP raises a cook level that
 * depends on the building level. The state is cookList, cookSlots, cookXp, hasCook and
 * buildingLevel; it is saved as encoded JSON through the serializable Helper and ProdHelper
 * mirrors and rebuilt into ProdData on load. Buying a slot and speeding up go through a confirm
 * box whose callback does the work and then runs the stored success delegate.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingComponent_ProdAdvanced : BuildingComponent
{
    /// <summary>
    /// Runtime slot entry; a null product marks an empty slot.
    /// </summary>
    public class ProdData
    {
        public ProductAsset product;
        public double startTime;

        public ProdData()
        {

        }

        /// <summary>
        /// An empty id, which is what ProdHelper writes for empty slots, restores an empty slot.
        /// Other ids are resolved from the main DLC builder asset.
        /// </summary>
        public void Init(ProdHelper prodHelper)
        {
            startTime = prodHelper.startTime;
            if (prodHelper.productId != null && prodHelper.productId.Length == 0)
            {
                product = null;
                return;
            }

            // seek from OpenTown objects
            product = MainGameObject.Instance.mainDlcAsset.builderAsset.GetProductById(prodHelper.productId);
        }
    }

    [System.Serializable]
    public class ProdHelper
    {
        public string productId;
        public double startTime;

        public ProdHelper() { }

        public void Init(ProdData prodData)
        {
            // An empty slot is saved with an empty id; a missing ProdData is saved with start time
            // -1.
            productId = (prodData != null && prodData.product != null) ? prodData.product.id : string.Empty;
            startTime = (prodData != null) ? prodData.startTime : -1;
        }
    }

    [System.Serializable]
    public class Helper
    {
        public int cookXp;
        public int cookSlots;
        public bool hasCook;
        public int buildingLevel = 1;

        public List<ProdHelper> cookList = new List<ProdHelper>();

        public Helper() { }

        public void Init(BuildingComponent_ProdAdvanced comp)
        {
            cookXp = comp.cookXp;
            cookSlots = comp.cookSlots;
            hasCook = comp.hasCook;
            buildingLevel = comp.buildingLevel;

            foreach (ProdData prodData in comp.cookList)
            {
                ProdHelper prodHelper = new ProdHelper();
                prodHelper.Init(prodData);
                cookList.Add(prodHelper);
            }
        }
    }

    /// <summary>
    /// buildingLevel rises by one on each upgrade and is passed with cookXp to the asset's level
    /// checks.
    /// </summary>
    public int buildingLevel = 1;
    public int cookXp;
    /// <summary>
    /// cookSlots counts the unlocked slots. cookList can be shorter and is padded when a slot is
    /// first used.
    /// </summary>
    public int cookSlots;
    public bool hasCook;

    public List<ProdData> cookList = new List<ProdData>();
    /// <summary>
    /// Raised by CollectProduct when collected XP changes the cook level; it is not serialized.
    /// </summary>
    [System.NonSerialized, HideInInspector]
    public UnityEngine.Events.UnityEvent onCookLevelUp = new UnityEngine.Events.UnityEvent();

    /// <summary>
    /// Success callback held while a confirm box is open; it is cleared after it runs or on cancel.
    /// </summary>
    private MessageBox.OnBtnDelegate actionCompletedSuccesfullyDelegate;

    /// <summary>
    /// Assigned only in Start, and every method that reads the asset relies on that having run.
    /// </summary>
    private BuildingComponentAsset_ProdAdvanced advProdAsset;

    /// <summary>
    /// Reused result buffer, so each call to GetUnlockedProductsForCookLevel overwrites the
    /// previous list.
    /// </summary>
    private List<ProductAsset> productsRetList = new List<ProductAsset>();

    private ProductWithDuration assetProdDataTemp;

    void Start()
    {
        advProdAsset = GetAsset();
    }

    public override string GetComponentName()
    {
        return "prodadv";
    }

    public BuildingComponentAsset_ProdAdvanced GetAsset()
    {
        // An upgraded building, whose id differs from its base, reads production settings from the
        // base building asset, so every level shares one configuration.
        if (buildingInstance.buildingAsset.id == buildingInstance.buildingAsset.baseBuildingAsset.id)
        {
            return this.asset as BuildingComponentAsset_ProdAdvanced;
        }
        else
        {
            return buildingInstance.buildingAsset.baseBuildingAsset.GetSubAsset<BuildingComponentAsset_ProdAdvanced>();
        }
    }

    public override void LoadFromString(string strVal)
    {
        Helper helper = new Helper();

        // Saved text is encoded JSON; it is decoded first, then written over a fresh Helper.
        string dec = Util.DecodeJson(strVal);
        JsonUtility.FromJsonOverwrite(dec, helper);

        cookXp = helper.cookXp;
        cookSlots = helper.cookSlots;
        hasCook = helper.hasCook;
        buildingLevel = helper.buildingLevel;

        // Loaded entries are appended after whatever cookList already holds.
        foreach (ProdHelper prodHelper in helper.cookList)
        {
            ProdData prodData = new ProdData();
            prodData.Init(prodHelper);
            cookList.Add(prodData);
        }
    }

    public override string SaveToString()
    {
        Helper helper = new Helper();
        helper.Init(this);

        // saving as json
        string total = JsonUtility.ToJson(helper);

        // encode Json
        total = Util.EncodeJson(total);

        return total;
    }

    public override void OnFinishBuilding()
    {
        base.OnFinishBuilding();

        // Only the base-level building sets the starting slots and fires the slot and level
        // statistics. For example, 2 start slots give two unlock events and hasCook true. Upgraded
        // levels get their state through OnUpgrade.
        if (buildingInstance.buildingAsset.baseBuildingAsset.id == buildingInstance.buildingAsset.id)
        {
            cookSlots = advProdAsset.cookStartSlots;
            hasCook = cookSlots > 0;

            for (int i = 0; i < cookSlots; i++)
            {
                Statistics.OnCookSlotUnlockEvent(buildingInstance.buildingAsset.baseBuildingAsset);
            }

            Statistics.OnCookLevelUpEvent(buildingInstance.buildingAsset.baseBuildingAsset);
        }
    }

    bool CanAfford(ProductAsset product)
    {
        return StorageManager.Instance.CanAfford(advProdAsset.GetCookingCost(product));
    }

    void ConsumeMaterials(ProductAsset product)
    {
        StorageManager.Instance.DeductCost(advProdAsset.GetCookingCost(product));
    }

    public bool AddProduct(ProductAsset product, int slotIndex)
    {
        // Succeeds only for an unlocked slot index and an affordable cost. Materials are deducted
        // before the slot is filled and the building is saved. A bad index or an unaffordable cost
        // returns false and changes nothing.
        int endSlots = this.cookSlots;
        if (slotIndex >= 0 && slotIndex < endSlots)
        {
            if (CanAfford(product))
            {
                List<ProdData> productList = cookList;

                ConsumeMaterials(product);

                ProdData productData = new ProdData();
                productData.product = product;
                productData.startTime = TimeManager.UtcTime;

                // Pads with empty entries so the index exists. With 2 entries and slot 3, two
                // empties are added, then index 3 is replaced.
                while (productList.Count <= slotIndex)
                {
                    productList.Add(new ProdData());
                }
                productList[slotIndex] = productData;

                buildingInstance.Save();

                // recompute notification
                if (LocalNotificationManager.Instance)
                {
                    if (LocalNotificationManager.Instance)
                    {
                        LocalNotificationManager.Instance.UpdateProductionNotification();
                    }
                }

                if(NWPDDNA.Instance)
                {
                    NWPDDNA.Instance.SendStartCookProduct(NWPDDNA.TransactionEvent.START_PRODUCTION, product, advProdAsset.GetCookingCost(product), buildingInstance.buildingAsset, slotIndex);
                }

                Statistics.OnEventStartProduct(product, 1);
                return true;
            }
        }

        return false;
    }

    public Cost GetUpgradeCost()
    {
        // Returns the build cost of the first upgrade target, passing the current instance count.
        // It returns an empty Cost when there is no upgrade component, no target or no build
        // sub-asset.
        BuildingComponent_Upgrade upgradeComp = GetComponent<BuildingComponent_Upgrade>();
        if (upgradeComp != null)
        {
            BuildingComponentAsset_Upgrade upgradeAsset = upgradeComp.asset as BuildingComponentAsset_Upgrade;

            if (upgradeAsset.upgradeList.Count > 0)
            {
                BuildingAsset asset = upgradeAsset.upgradeList[0];
                BuildingComponentAsset_Build build = asset.GetSubAsset<BuildingComponentAsset_Build>();
                if (build != null)
                {
                    // Sets the sub-asset's owner link when it has none, before the cost is
                    // computed.
                    if (build.buildingAsset == null)
                    {
                        build.buildingAsset = asset;
                    }

                    return build.GetActionCost(buildingInstance.GetInstanceCount());
                }
            }
        }

        return new Cost();
    }

    public Cost GetCookHireCost()
    {
        return advProdAsset.cookHireCost;
    }

    public bool IsProductLocked(int iProduct)
    {
        // iProduct indexes the asset's product list directly; GetProductData is the variant that
        // returns null when the index is out of range.
        return advProdAsset.productList[iProduct].productAsset.IsLocked();
    }

    public int GetProductsCount()
    {
        return advProdAsset.productList.Count;
    }

    public ProductWithDuration GetProductData(int idx)
    {
        // some sanity check
        if (idx < 0 || idx >= advProdAsset.productList.Count)
        {
            return null;
        }

        return advProdAsset.productList[idx];
    }

    public int GetProductIndex(ProductAsset product)
    {
        // Returns -1 when the product is not in the asset's list.
        return advProdAsset.productList.FindIndex(x => x.productAsset == product);
    }

    public ProductAsset GetProduct(int idx)
    {
        ProductWithDuration prodData = GetProductData(idx);
        if (prodData != null)
        {
            return prodData.productAsset;
        }

        return null;
    }

    public ProductAmount GetExpansionCost()
    {
        // Expansion costs are indexed from the first slot beyond the starting ones. For example, 1
        // start slot and 2 current slots use entry 1. Once every expansion is bought, null is
        // returned.
        int costIndex = cookSlots - advProdAsset.cookStartSlots;
        if (costIndex >= advProdAsset.cookExpansionSlotCost.Count)
        {
            return null;
        }
        return advProdAsset.cookExpansionSlotCost[costIndex];
    }

    void ActionCompletedSuccess()
    {
        // Cleared after invoking, so a later action cannot run an earlier caller's callback again.
        if (actionCompletedSuccesfullyDelegate != null)
        {
            actionCompletedSuccesfullyDelegate();
            actionCompletedSuccesfullyDelegate = null;
        }
    }

    void ActionCanceledDelegate()
    {
        actionCompletedSuccesfullyDelegate = null;
    }

    /// <summary>
    /// Confirm callback for BuySlot. It pays the current expansion cost, unlocks one slot and turns
    /// hasCook on. The event is sent cookSlots-1, which is the index of the slot just opened.
    /// </summary>
    public void BuySlotDelegate()
    {
        ProductAmount slotBuyCost = GetExpansionCost();
        StorageManager.Instance.DeductCost(slotBuyCost);

        if (!hasCook)
        {
            hasCook = true;
        }

        cookSlots++;

        buildingInstance.Save();

        if (NWPDDNA.Instance)
        {
            NWPDDNA.Instance.SendBuyCookSlotEvent(buildingInstance.buildingAsset, cookSlots-1, slotBuyCost);
        }

        Statistics.OnCookSlotUnlockEvent(buildingInstance.buildingAsset.baseBuildingAsset);

        ActionCompletedSuccess();
    }

    public void BuySlot(MessageBox.OnBtnDelegate onSuccessDelegate = null)
    {
        // A null expansion cost means every expansion is already bought, so only an error box is
        // shown. When the slot is affordable, the purchase happens only if the player confirms.
        ProductAmount cost = GetExpansionCost();
        if (cost == null)
        {
            WindowManager.Instance.messageBox.ShowMessageDefault(null, null, null, "Invalid operation!", "Error");
            return;
        }

        if (StorageManager.Instance.CanAfford(cost))
        {
            actionCompletedSuccesfullyDelegate = onSuccessDelegate;

            WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.ConfirmAction,
                 new MessageBox.MessageBoxData(cost), BuySlotDelegate, ActionCanceledDelegate, null);
        }
        else
        {
            // insufficient resources and resource is currency
            WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources,
                 new MessageBox.MessageBoxData(cost, false));
        }
    }

    public bool AlternateCostTest(ProductAsset alternateCostProduct, int alternateCostSlot)
    {
        // Starts a product by spending what storage holds of each ingredient, plus an alternate
        // payment computed by StorageManager for the rest. Affordability is checked before the
        // slot index. An unaffordable alternate shows the insufficient-resources box, while a bad
        // slot returns false with nothing deducted.
        List<ProductAmount> stuffToDeduct = new List<ProductAmount>();

        // clone dependency. do not touch original (prodData.product.cost)
        foreach (ProductAmount ingredient in alternateCostProduct.cost.mainCosts)
        {
            stuffToDeduct.Add(new ProductAmount(ingredient.product, ingredient.amount));
        }

        ProductAmount alternativeCost = StorageManager.Instance.GetAlternateCost(stuffToDeduct);

        List<ProductAmount> resourcesAvailable = StorageManager.Instance.GetProductsAvailable(stuffToDeduct);


        // here we must test if we can afford the alternative cost
        // we can have partial resources and partial alternative cost
        if (StorageManager.Instance.CanAfford(alternativeCost))
        {
            // Replaces the cloned recipe with the in-stock portion plus the alternate payment.
            stuffToDeduct.Clear();
            stuffToDeduct.AddRange(resourcesAvailable);
            stuffToDeduct.Add(alternativeCost);
        }
        else
        {
            // insufficient resources and resource is currency
            WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources,
                 new MessageBox.MessageBoxData(alternativeCost, false));

            return false;
        }

        int endSlots = this.cookSlots;
        if (alternateCostSlot >= 0 && alternateCostSlot < endSlots)
        {
            List<ProdData> productList = cookList;

            foreach (ProductAmount ingredient in stuffToDeduct)
            {
                StorageManager.Instance.DeductCost(ingredient);
            }

            ProdData productData = new ProdData();
            productData.product = alternateCostProduct;
            productData.startTime = TimeManager.UtcTime;

            while (productList.Count <= alternateCostSlot)
            {
                productList.Add(new ProdData());
            }
            productList[alternateCostSlot] = productData;

            buildingInstance.Save();

            // recompute notification
            if (LocalNotificationManager.Instance)
            {
                if (LocalNotificationManager.Instance)
                {
                    LocalNotificationManager.Instance.UpdateProductionNotification();
                }
            }

            if (NWPDDNA.Instance)
            {
                // Analytics receives the recipe's full cost, not the amounts actually deducted.
                NWPDDNA.Instance.SendStartCookProduct(NWPDDNA.TransactionEvent.BUY_MISSING_TO_START_PRODUCTION, alternateCostProduct, alternateCostProduct.cost, buildingInstance.buildingAsset, alternateCostSlot);
            }

            Statistics.OnEventStartProduct(alternateCostProduct, 1);

            return true;
        }

        return false;
    }

    public ProductAmount ComputeSpeedUpCost(double duration)
    {
        // Turns a remaining duration into a cost in the asset's skip currency using its
        // multiplier; the duration is narrowed to float.
        ProductAmount speedUpCost = GameplayManager.GetSpeedUpCost(advProdAsset.skipTimeCurrency, (float)duration, advProdAsset.skipTimeMultiplier);

        return speedUpCost;
    }

    public ProductAmount GetSpeedUpCost(int idx)
    {
        // Expects idx to hold a product. The remaining time is start plus duration minus now:
        // started at 1000 with duration 300, at time 1100 it gives 200.
        ProdData prodData = cookList[idx];
        ProductWithDuration prodDataRed = advProdAsset.GetProductData(prodData.product);

        double prodDur = prodDataRed.duration;
        prodDur = prodData.startTime + prodDur - TimeManager.UtcTime;

        ProductAmount speedUpCost = ComputeSpeedUpCost(prodDur);

        return speedUpCost;
    }

    /// <summary>
    /// _idx and _skipCost carry the chosen slot from SpeedUpProduct to SpeedUpDelegate across the
    /// confirm box.
    /// </summary>
    private int _idx;
    private ProductAmount _skipCost;
    public void SpeedUpDelegate()
    {
        // The cost is recomputed at confirm time, because time has passed while the box was open.
        _skipCost = GetSpeedUpCost(_idx);

        StorageManager.Instance.DeductCost(_skipCost);

        ProdData prodData = cookList[_idx];
        ProductWithDuration prodDataRed = advProdAsset.GetProductData(prodData.product);

        // Moving the start back by a full duration leaves the remaining time at start minus now,
        // which is at most zero. OnUpdate then places the product on the plate.
        prodData.startTime -= prodDataRed.duration;

        buildingInstance.Save();

        if (NWPDDNA.Instance)
        {
            NWPDDNA.Instance.SendSpeedUpCookProduct(prodData.product, _skipCost, buildingInstance.buildingAsset, _idx);
        }

        Statistics.OnEventSpeedUpProduct(prodData.product, 1, _skipCost.product, _skipCost.amount);

        ActionCompletedSuccess();

        if (LocalNotificationManager.Instance)
        {
            LocalNotificationManager.Instance.UpdateProductionNotification();
        }
    }

    public void SpeedUpProduct(int idx, MessageBox.OnBtnDelegate onSuccessDelegate = null)
    {
        _idx = idx;
        _skipCost = GetSpeedUpCost(idx);

        // During a tutorial the speed-up runs at once, with no affordability check and no
        // confirmation.
        if (TutorialManager.HasActiveTutorial())
        {
            actionCompletedSuccesfullyDelegate = onSuccessDelegate;
            SpeedUpDelegate();
            return;
        }

        if (StorageManager.Instance.CanAfford(_skipCost))
        {
            actionCompletedSuccesfullyDelegate = onSuccessDelegate;

            MessageBox.MessageBoxData msgBoxData = new MessageBox.MessageBoxData();

            // hook cook data for speed up
            msgBoxData.advanceProduction = this;
            msgBoxData.productIndex = idx;

            WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.SpeedUp,
                 msgBoxData, SpeedUpDelegate, ActionCanceledDelegate, null);
        }
        else
        {
            // insufficient resources and resource is currency
            WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources,
                 new MessageBox.MessageBoxData(_skipCost, false));
        }
    }

    public override void OnUpgrade(BuildingComponent otherComponent)
    {
        // Copies the previous level's state through a save and load round trip, then raises
        // buildingLevel one above the copied value.
        LoadFromString(otherComponent.SaveToString());
        ++buildingLevel;
    }

    public bool IsMaxLevelReached()
    {
        int level = advProdAsset.GetLevelFromXP(cookXp);
        return advProdAsset.IsMaxLevel(level);
    }

    public bool IsUpgradeRequired(int xpToAdd = 0)
    {
        // True when the cook level at cookXp plus xpToAdd cannot be raised at the current building
        // level, according to the asset's CanIncreaseLevel.
        int level = advProdAsset.GetLevelFromXP(cookXp + xpToAdd);
        return !advProdAsset.CanIncreaseLevel(level, buildingLevel);
    }

    /// <summary>
    /// Pays out a slot only if storage can take the whole reward list; otherwise it shows the
    /// storage-full box and leaves the slot as it is. Staff XP entries raise cookXp instead of
    /// going to storage. When an upgrade is required, the XP is not added at all.
    /// </summary>
    public bool CollectProduct(int idx)
    {
        var prodData = cookList[idx];

        // the reward list is fetched before the storage check, so a product can be started
        // right after the previous one has been collected
        List<ProductAmount> amountList = advProdAsset.GetCookingReward(prodData.product);
        if (StorageManager.Instance.CanStore(amountList))
        {
            ProductAsset staffXPProduct = advProdAsset.StaffXpProduct;
            int prevCookLevel;
            int currCookLevel;
            foreach (ProductAmount productAmount in amountList)
            {
                if (productAmount.product.id == staffXPProduct.id)
                {
                    prevCookLevel = GetCurrentCookLevel();
                    if (!IsUpgradeRequired())
                    {
                        cookXp += productAmount.amount;
                        currCookLevel = GetCurrentCookLevel();
                        
                        // Level-up effects fire only when the level changed and the new level
                        // still needs no upgrade.
                        if (currCookLevel != prevCookLevel && !IsUpgradeRequired())
                        {
                            Statistics.OnCookLevelUpEvent(buildingInstance.buildingAsset.baseBuildingAsset);
                            StorageManager.Instance.OnLevelUp();
                            onCookLevelUp.Invoke();
                            if (NWPDDNA.Instance)
                            {
                                NWPDDNA.Instance.SendCookLevelUpEvent(currCookLevel, buildingInstance.buildingAsset.displayName);
                            }
                        }
                    }
                }
                else
                {
                    StorageManager.Instance.StoreProduct(productAmount, false);
                    Statistics.OnEventCollectProduct(productAmount.product, productAmount.amount, Statistics.ProductOpType.produce);
                    Statistics.OnEventMarket(productAmount.product, productAmount.amount, productAmount.product, productAmount.amount);
                }
            }

            buildingInstance.model.BuildingPlate.RemoveProduct(cookList[idx].product);

            if (LocalNotificationManager.Instance)
            {
                LocalNotificationManager.Instance.UpdateProductionNotification();
            }

            if (NWPDDNA.Instance)
            {
                NWPDDNA.Instance.SendCompleteCookProduct(prodData.product, amountList, buildingInstance.buildingAsset, idx);
            }

            // Clearing the product empties the slot but keeps its entry, so later saves write it
            // with an empty id.
            cookList[idx].product = null;

            buildingInstance.Save();

            return true;
        }

        WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.StorageFull, new MessageBox.MessageBoxData());

        return false;
    }

    public int GetMaxSlots()
    {
        // Starting slots plus one per purchasable expansion: 1 start slot and 3 expansion costs
        // give 4.
        return advProdAsset.cookStartSlots + advProdAsset.cookExpansionSlotCost.Count;
    }

    public bool IsExpansionSlot(int idx)
    {
        // Slots at or beyond cookSlots are locked and must be bought.
        return idx >= cookSlots;
    }

    public ProdData GetProdData(int idx)
    {
        if (idx >= 0 && idx < cookList.Count)
        {
            return cookList[idx];
        }
        return null;
    }

    void ShowIcon(Sprite sprite)
    {
        if (sprite != null)
        {
            buildingInstance.model.ShowIcon(true);
            buildingInstance.model.SetIcon(buildingInstance.model.BuildingPlate.buildingPlateAsset.advProdBkgSprite, sprite);
        }
        else
        {
            buildingInstance.model.SetIcon(null, null);
        }
    }

    public override void OnUpdate()
    {
        // On each call, finished products are added to the building plate. The idle state is
        // turned on only when every entry is null or empty.
        if (IsSuspended) return;

        bool allToggle = true;

        foreach (ProdData prodData in cookList)
        {
            if(prodData == null || prodData.product == null) continue;
            allToggle = false;
            assetProdDataTemp = advProdAsset.GetProductData(prodData.product);
            if (prodData.startTime + assetProdDataTemp.duration <= TimeManager.UtcTime)
            {
                buildingInstance.model.BuildingPlate.AddProduct(prodData.product);
            }
        }

        ToggleProductionIdle(allToggle);
    }

    void ToggleProductionIdle(bool enable)
    {
        buildingInstance.model.ToggleProductionIdle(enable);
    }

    public double GetProductRemainingTime(int index)
    {
        // Returns -1 for a missing or empty slot. Otherwise it returns duration minus elapsed
        // time, which goes negative once the product is finished.
        if (index >= cookList.Count || cookList[index] == null || cookList[index].product == null)
        {
            return -1;
        }

        ProductWithDuration prodData = advProdAsset.GetProductData(cookList[index].product);

        return prodData.duration - (TimeManager.UtcTime - cookList[index].startTime);
    }

    public bool HasFreeSlots()
    {
        // A slot is free when some unlocked slot was never used, meaning the list is shorter than
        // cookSlots, or when an entry is empty.
        return cookList.Count < cookSlots || cookList.Exists(x => x == null || x.product == null);
    }

    public int GetCurrentCookLevel()
    {
        // The level is derived from XP with buildingLevel passed in; IsMaxLevelReached uses the
        // call without it.
        return advProdAsset.GetLevelFromXP(cookXp, buildingLevel);
    }

    public List<ProductAmount> GetCookLevelUpRewards(int level)
    {
        // Null for levels outside xpLevels.
        if (level >= 0 && level < advProdAsset.xpLevels.Count)
        {
            return advProdAsset.xpLevels[level].rewards;
        }

        return null;
    }

    public List<ProductAsset> GetUnlockedProductsForCookLevel(int level)
    {
        // Collects products whose unlock level for this building's base asset equals level
        // exactly, and returns the shared buffer.
        productsRetList.Clear();
        foreach (var kvp in advProdAsset.productList)
        {
            if (kvp != null && kvp.productAsset != null && kvp.productAsset.GetUnlockCookLevel(buildingInstance.buildingAsset.baseBuildingAsset) == level)
            {
                productsRetList.Add(kvp.productAsset);
            }
        }

        return productsRetList;
    }
}
