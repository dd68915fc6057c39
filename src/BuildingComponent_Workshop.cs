/*
 * Runs a timed crafting workshop that keeps one order per unlock slot listed in the asset's
 * unlockOrderLevel. A slot's order is either Locked, or generated from the asset: scripted custom
 * orders come first, then random recipes sized by the player's level. TryStartOrder starts an
 * order once all its required amounts are used up, and FinishOrder marks it Done when its elapsed
 * time reaches its duration. CollectReward pays out rewards one by one and puts a new order in the
 * slot once all are taken. Update polls every frame to drive the building's animator and the HUD
 * star. Orders, slot purchases and the custom-order counter are saved as encoded JSON through
 * Helper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// This is the building component class
public class BuildingComponent_Workshop : BuildingComponent
{
    /// <summary>
    /// One order per slot. The index is the slot index into workshopAsset.unlockOrderLevel and into
    /// slotsBought, so all three lists must stay the same length.
    /// </summary>
    public List<OrderData> orders;

    /// <summary>
    /// Scratch list that is rebuilt before each generated order, by GetAvailableProducts or
    /// GenerateCustomOrder. Helper does not include it, so it is never saved.
    /// </summary>
    public List<ProductData> productsAvailable;

    public UnityEvent onOrderStartAnimation;
    /// <summary>
    /// Parallel to orders: true once a slot is paid for, or when it costs nothing. CanBeUnlocked
    /// needs it to be true before a slot gets a real order.
    /// </summary>
    public List<bool> slotsBought = new List<bool>();

    public BuildingComponentAsset_Workshop workshopAsset;

    /// <summary>
    /// Number of scripted custom orders handed out so far; customOrders[ordersGenerated - 1] is the
    /// one being built. It is saved so scripted orders are not repeated after a reload.
    /// </summary>
    private int ordersGenerated = 0;

    private bool canCollectNotification = false;

    private bool canGiveProductNotification = false;

    /// <summary>
    /// Set by BuySlot so that BuySlotImpl, which may run later as a callback, knows which slot was
    /// bought.
    /// </summary>
    private int buySlotIndex = -1;

	/// <summary>
	/// The integer values are written straight into the animator's "State" parameter, so
	/// renumbering them changes which animation plays.
	/// </summary>
	public enum AnimationState
	{
		None = 0,
		Locked = 1,
        Idle = 2,
		Working = 3,
		Complete = 4
	}
	
	private AnimationState nextAnimationState = AnimationState.None;

    private AnimationState currentAnimationState = AnimationState.None;

    /// <summary>
    /// Per-frame buffer that Update clears and refills, so it allocates no new list each frame.
    /// </summary>
    List<BuildingComponentAsset_Workshop.OrderStatus> ordersStatuses = new List<BuildingComponentAsset_Workshop.OrderStatus>();

    /// <summary>
    /// Returns true at the first order whose status is neither the enum's zero value nor Locked.
    /// Otherwise levelUnlock ends as the lowest unlockLevel over all slots. Example: levels 3, 5, 2
    /// with every order Locked give false and 2. The asset needs at least as many unlock entries as
    /// there are orders, and at least one.
    /// </summary>
    public bool AnyOrderAvailable(out int levelUnlock)
    {
        levelUnlock = workshopAsset.unlockOrderLevel[0].unlockLevel;

        for (int i = 0; i < orders.Count; i++)
        {
            if (orders[i].status != default(BuildingComponentAsset_Workshop.OrderStatus) && orders[i].status != BuildingComponentAsset_Workshop.OrderStatus.Locked)
                return true;

            if (levelUnlock > workshopAsset.unlockOrderLevel[i].unlockLevel)
                levelUnlock = workshopAsset.unlockOrderLevel[i].unlockLevel;
        }

        return false;
    }

    /// <summary>
    /// Backdates startTime by one duration so OrderElapsedTime now equals duration. This meets the
    /// &gt;= checks in FinishOrder and CheckStarCollectNotification. The status stays Bussy until
    /// FinishOrder runs.
    /// </summary>
    public void SpeedUpOrder(int orderId)
    {
        orders[orderId].startTime = TimeManager.UtcTime - orders[orderId].duration;
        orders[orderId].elapsedTime = orders[orderId].duration;
        buildingInstance.Save();
        UpdateOrderHud(orderId, false);
    }

	/// <summary>
	/// Runs after LoadFromString, and through OnAccept for a newly placed workshop. It fills in
	/// missing slots, registers this building with BuildingManager and sets up event listeners.
	/// </summary>
	public override void AfterLoad()
    {
        workshopAsset = asset as BuildingComponentAsset_Workshop;

        // Rebuilds only when orders are missing or fewer than the asset's slots, for example after
        // LoadFromString cleared data it could not match up.
        if (orders == null || orders.Count < workshopAsset.unlockOrderLevel.Count)
		{
            // Purchase flags are rebuilt from the asset's defaults: first one for each existing
            // order, then one for each new slot.
            slotsBought = new List<bool>();

            if (orders == null)
                orders = new List<OrderData>();
            while (slotsBought.Count < orders.Count)
                slotsBought.Add(SlotDefaultUnlocked(slotsBought.Count));
            // Uses != safely, because the enclosing check guarantees orders.Count starts below the
            // slot count.
            while (orders.Count != workshopAsset.unlockOrderLevel.Count)
            {
                // The flag must be added before GenerateNewOrder, because CanBeUnlocked reads
                // slotsBought at that same index.
                slotsBought.Add(SlotDefaultUnlocked(slotsBought.Count));
                orders.Add(GenerateNewOrder(orders.Count));
            }
        }

        BuildingManager.Instance.workshopBuildingInstance = buildingInstance;

        // Product storage and level-ups both can change whether a required product is affordable,
        // or whether a Locked slot can now open.
        EventManager.AddEventListener(EventManager.EventTypes.PRODUCT_STORED, CheckStarGiveProductNotification);
        EventManager.AddEventListener(EventManager.EventTypes.LEVELUP, CheckStarGiveProductOnLevelUp);
        // Computes both star flags right away, so the HUD is correct before any event fires.
        CheckStarCollectNotification();
        CheckStarGiveProductNotification(null);
	}

    // A workshop placed in this session gets its asset, orders and registration as a loaded one does.
    public override void OnAccept(TownMap townMap)
    {
        base.OnAccept(townMap);
        AfterLoad();
    }

    /// <summary>
    /// Sets the give-product flag when any Unlocked order still needs a product (amount not zero)
    /// that storage can afford. The argument exists only to match the event listener signature. The
    /// inner break leaves only the product loop, and the outer check then ends the order loop.
    /// </summary>
    public void CheckStarGiveProductNotification(System.Object arg0 = null)
    {
        bool value = false;

        foreach (OrderData order in orders)
        {
            if (order.status == BuildingComponentAsset_Workshop.OrderStatus.Unlocked)
            {
                for (int i = 0; i < order.productsRequired.Count; i++)
                {
                    if (order.productsRequired[i].amount != 0)
                    {
                        if (StorageManager.Instance.CanAfford(order.productsRequired[i]))
                        {
                            value = true;
                            break;
                        }
                    }
                }

                if (value)
                    break;
            }
        }

        canGiveProductNotification = value;
        UpdateStarNotification();
    }

    /// <summary>
    /// Also counts a Bussy order whose time has run out. The star therefore shows even before
    /// FinishOrder has marked the order Done. Update calls this every frame.
    /// </summary>
    public void CheckStarCollectNotification()
    {
        bool value = false;

        for (int i = 0; i < orders.Count; i++)
        {
            if (orders[i].status == BuildingComponentAsset_Workshop.OrderStatus.Done || (orders[i].status == BuildingComponentAsset_Workshop.OrderStatus.Bussy && OrderElapsedTime(orders[i]) >= orders[i].duration))
            {
                value = true;
                break;
            }
        }

        canCollectNotification = value;
        UpdateStarNotification();
    }

    /// <summary>
    /// Both flags share one HUD star. Each Check method updates its own flag and then recomputes
    /// the star from both.
    /// </summary>
    public void UpdateStarNotification()
    {
        if(canCollectNotification || canGiveProductNotification)
            MainGameObject.Instance.hudObject.workshopButtonStar.gameObject.SetActive(true);
        else
            MainGameObject.Instance.hudObject.workshopButtonStar.gameObject.SetActive(false);
    }

    /// <summary>
    /// A slot counts as bought from the start when its cost, or that cost's mainCosts, is null or
    /// empty.
    /// </summary>
    private bool SlotDefaultUnlocked(int id)
    {
        if (workshopAsset.unlockOrderLevel[id].cost == null || workshopAsset.unlockOrderLevel[id].cost.mainCosts == null || workshopAsset.unlockOrderLevel[id].cost.mainCosts.Count == 0)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Regenerates only Locked slots, so started or unfinished orders are kept. GenerateNewOrder
    /// can return Locked again if the level or purchase is still missing.
    /// </summary>
    public void RefreshOrders()
    {
        for (int i = 0; i < orders.Count; i++)
        {
            if (orders[i].status != BuildingComponentAsset_Workshop.OrderStatus.Locked)
                continue;

            orders[i] = GenerateNewOrder(i);
        }
        buildingInstance.Save();
    }

    /// <summary>
    /// Both conditions are needed. Example: player level 4 with unlockLevel 5 returns false even
    /// when the slot is bought.
    /// </summary>
    private bool CanBeUnlocked(int orderID)
    {
        if (GameplayManager.Instance.player.CurrentLevel < workshopAsset.unlockOrderLevel[orderID].unlockLevel)
            return false;
        else
            return slotsBought[orderID];
    }

    /// <summary>
    /// The order can start only when every remaining productsRequired amount is zero or below.
    /// Out-of-range IDs are ignored.
    /// </summary>
    public void TryStartOrder(int orderID)
    {
        if (orderID >= orders.Count)
            return;

        bool canBeDone = true;
        foreach(var item in orders[orderID].productsRequired)
        {
            if(item.amount > 0)
            {
                canBeDone = false;
            }
        }

        // The product lists of all Unlocked orders are redrawn on the HUD, whether or not this
        // start succeeds.
        for (int i = 0; i < orders.Count; i++)
        {
            if (orders[i].status != BuildingComponentAsset_Workshop.OrderStatus.Unlocked)
                continue;

            RefreshOrderProducts(i);
        }

        UpdateOrderHud(orderID, false);

        if (canBeDone)
        {
            OnOrderStart(orderID);

            // Analytics receives defaultProductsRequired, because the working amounts are all zero
            // or below by this point.
            if (NWPDDNA.Instance != null) { NWPDDNA.Instance.SendWorkshopStartOrder(orders[orderID].defaultProductsRequired); }
            Statistics.OnEvenWorkshopOrdersDone();
            if (LocalNotificationManager.Instance != null) { LocalNotificationManager.Instance.ScheduleWorkshopNotification(this, LocalNotificationManager.NotificationType.Workshop); }
        }

        // The save happens even when the order could not start.
        buildingInstance.Save();
    }

    /// <summary>
    /// Sets startTime first, because status Bussy makes OrderElapsedTime measure from it.
    /// UpdateOrderStatus saves the building before the HUD animates.
    /// </summary>
    public void OnOrderStart(int orderID)
    {
        orders[orderID].startTime = TimeManager.UtcTime;
        UpdateOrderStatus(orderID, BuildingComponentAsset_Workshop.OrderStatus.Bussy);
        UpdateOrderHud(orderID, true);
    }

    public override string GetComponentName()
    {
        return "workshop";
    }

    /// <summary>
    /// Serializable snapshot for SaveToString and LoadFromString. Init copies the lists, but the
    /// OrderData objects inside are the same instances.
    /// </summary>
    [Serializable]
    public class Helper
    {
        public List<OrderData> orders;
        public List<bool> slotsBought;
        public int ordersGenerated = 0;

        public Helper()
        {
        }

        public void Init(List<OrderData> orders, List<bool> slotsBought, int ordersGenerated)
        {
            this.orders = new List<OrderData>(orders);
            this.slotsBought = new List<bool>(slotsBought);
            this.ordersGenerated = ordersGenerated;
        }
    }

    /// <summary>
    /// Runtime and saved state of one slot's order. productsRequired, giveProductReward and
    /// requiredProductIds are parallel by index, as are rewards, defaultRewards and
    /// rewardProductIds. LoadFromString relies on this to relink product references.
    /// </summary>
    [Serializable]
    public class OrderData
    {
        /// <summary>
        /// Working amounts, checked by TryStartOrder. defaultProductsRequired keeps the recipe as
        /// it was generated.
        /// </summary>
        public List<ProductAmount> productsRequired = new List<ProductAmount>();
        public List<ProductAmount> defaultProductsRequired = new List<ProductAmount>();
        public List<TutorialItemIdEnum> productsTutorialIds = new List<TutorialItemIdEnum>(); // product ids require for the tutorial

        public List<ProductAmount> rewards = new List<ProductAmount>();
        public List<ProductAmount> defaultRewards = new List<ProductAmount>();

        /// <summary>
        /// Product ids stored alongside the product lists so LoadFromString can restore
        /// ProductAsset references.
        /// </summary>
        public List<string> requiredProductIds = new List<string>();
        public List<string> rewardProductIds = new List<string>();

        /// <summary>
        /// One Cost per required product, taken from the matching ProductData's giveReward.
        /// </summary>
        public List<Cost> giveProductReward = new List<Cost>();

        /// <summary>
        /// In the same units as TimeManager.UtcTime differences, and compared against
        /// OrderElapsedTime.
        /// </summary>
        public float duration;
        /// <summary>
        /// A value of -1 marks an order that has not started; OrderElapsedTime then returns -1.
        /// </summary>
        public double startTime;

        public double elapsedTime;
        public BuildingComponentAsset_Workshop.OrderStatus newState;

        public BuildingComponentAsset_Workshop.OrderStatus status = BuildingComponentAsset_Workshop.OrderStatus.Unlocked;

        public OrderData() {}
        /// <summary>
        /// Makes new ProductAmount objects for the product and reward lists. The giveProductReward
        /// list is new, but its Cost entries are shared with the source.
        /// </summary>
        public OrderData(OrderData orderData)
        {
            // copying the list of products required
            foreach (ProductAmount productsRequired in orderData.productsRequired)
                this.productsRequired.Add(new ProductAmount(productsRequired.product, productsRequired.amount));
            foreach (ProductAmount productsRequired in orderData.defaultProductsRequired)
                this.defaultProductsRequired.Add(new ProductAmount(productsRequired.product, productsRequired.amount));
            // copy the tutorial product ids
            this.productsTutorialIds = new List<TutorialItemIdEnum>(orderData.productsTutorialIds);

            // copying the list of rewards
            foreach (ProductAmount defaultReward in orderData.defaultRewards)
                this.defaultRewards.Add(new ProductAmount(defaultReward.product, defaultReward.amount));
            foreach (ProductAmount rewards in orderData.rewards)
                this.rewards.Add(new ProductAmount(rewards.product, rewards.amount));

            this.requiredProductIds = new List<string>(orderData.requiredProductIds);
            this.rewardProductIds = new List<string>(orderData.rewardProductIds);

            this.giveProductReward = new List<Cost>(orderData.giveProductReward);

            this.duration = orderData.duration;
            this.startTime = orderData.startTime;
            // elapsedTime is not copied; it is recomputed against the current time.
            this.elapsedTime = TimeManager.UtcTime - this.startTime;

            this.newState = orderData.newState;
            this.status = orderData.status;
        }

    }

    /// <summary>
    /// amountPerLevel is indexed by player level, clamped to its last entry. A zero at that level
    /// keeps the product out of random orders.
    /// </summary>
    [Serializable]
    public class ProductData
    {
        public ProductAsset product;
        public List<int> amountPerLevel;

        public Cost giveReward = new Cost();

        public ProductData()
        {
            amountPerLevel = new List<int>();
        }

        /// <summary>
        /// Copies giveReward through CopyFrom, so the copy does not share that Cost with the
        /// source.
        /// </summary>
        public ProductData(ProductData newProduct)
        {
            product = newProduct.product;
            amountPerLevel = new List<int>(newProduct.amountPerLevel);
            giveReward = new Cost();
            giveReward.CopyFrom(newProduct.giveReward);
        }

        /// <summary>
        /// Wraps a custom order's fixed amount as a single-level entry, so amountPerLevel[0] holds
        /// it.
        /// </summary>
        public ProductData(RequiredProductData productData, Cost reward)
        {
            product = productData.product;
            amountPerLevel = new List<int>();
            amountPerLevel.Add(productData.amount);
            giveReward = new Cost();
            giveReward.CopyFrom(reward);
        }
    }

    [Serializable]
    public class RequiredProductData
    {
        public ProductAsset product;
        public int amount;

        public RequiredProductData()
        {}
    }

    /// <summary>
    /// One scripted order. The asset's list is used in sequence through ordersGenerated.
    /// </summary>
    [Serializable]
    public class CustomProductData
    {
        public List<RequiredProductData> requiredProducts = new List<RequiredProductData>();
        public List<ProductAsset> rewardedProducts = new List<ProductAsset>();
        public int duration;
        public bool usedForTutorial;

        public List<TutorialItemIdEnum> tutorialItemIds;

        public CustomProductData()
        {

        }

        /// <summary>
        /// Copies only the required and rewarded lists. duration, usedForTutorial and
        /// tutorialItemIds keep their defaults.
        /// </summary>
        public CustomProductData(CustomProductData data)
        {
            requiredProducts = new List<RequiredProductData>(data.requiredProducts);
            rewardedProducts = new List<ProductAsset>(data.rewardedProducts);
        }
    }

    /// <summary>
    /// One per slot. An empty cost means the slot is free (SlotDefaultUnlocked), and BuySlot
    /// charges only mainCosts[0].
    /// </summary>
    [Serializable]
    public class OrderUnlockData
    {
        public int unlockLevel;
        public Cost cost;

        public OrderUnlockData()
        {

        }
    }

    /// <summary>
    /// dropChance is a relative weight. GenerateRewards adds the weights together, so they need not
    /// sum to 1.
    /// </summary>
    [Serializable]
    public class RewardProduct
    {
        public ProductAsset product;
        [Range(0.0F, 1.0F)]
        public float dropChance;

        public RewardProduct()
        { }
    }

    /// <summary>
    /// Per-level ranges, passed to the int overload of Random.Range, whose upper bound is
    /// exclusive. Example: minProducts 2 and maxProducts 4 give 2 or 3 products.
    /// </summary>
    [Serializable]
    public class ProductsRequirementsData
    {
        public int minProducts;
        public int maxProducts;
        public int minDuration;
        public int maxDuration;

        public ProductsRequirementsData()
        { }
    }

    /// <summary>
    /// Returns a Locked order when the slot cannot open yet, a scripted order while any remain, and
    /// otherwise a random one.
    /// </summary>
    private OrderData GenerateNewOrder(int orderNumber)
    {
        OrderData order = new OrderData();

        if (!CanBeUnlocked(orderNumber))
        {
            order.status = BuildingComponentAsset_Workshop.OrderStatus.Locked;
            return order;
        }

        // Create custom order
        if (ordersGenerated < workshopAsset.customOrders.Count)
        {
            // Incremented before the call, because GenerateCustomOrder reads
            // customOrders[ordersGenerated - 1]. The first call moves 0 to 1 and uses
            // customOrders[0].
            ordersGenerated++;
            return GenerateCustomOrder();
        }

        // Clamps the player level to the last requirements entry. Example: with 10 entries, level
        // 12 uses index 9.
        int level = (GameplayManager.Instance.player.CurrentLevel >= workshopAsset.requirementsPerLevel.Count) ? workshopAsset.requirementsPerLevel.Count - 1 : GameplayManager.Instance.player.CurrentLevel;

        // generate a random number of required products for this order
        Vector2Int requirementRange = new Vector2Int(workshopAsset.requirementsPerLevel[level].minProducts, workshopAsset.requirementsPerLevel[level].maxProducts);
        int requireCount = UnityEngine.Random.Range(requirementRange.x, requirementRange.y);

        //creating a temporary list of available products to start the order. We cant use the information directly
        GetAvailableProducts(level);

        if (productsAvailable.Count == 0)
        {
            Debug.LogError("No Products Available at level : " + level);
            // The slot stays Locked, and RefreshOrders gives it an order at a later level-up.
            order.status = BuildingComponentAsset_Workshop.OrderStatus.Locked;
            return order;
        }

        // generate the "recipe" of required products with their amounts
        for (int i = 0; i < requireCount; i++)
        {
            ProductAmount requiredProduct = new ProductAmount();

            // randomly select which product we want to request
            int randomProductWanted = 0;

            randomProductWanted = UnityEngine.Random.Range(0, productsAvailable.Count );

            //getting the max level of products if the player is higher that what we need
            int productLevel = (GameplayManager.Instance.player.CurrentLevel >= productsAvailable[randomProductWanted].amountPerLevel.Count) ? productsAvailable[randomProductWanted].amountPerLevel.Count - 1 : GameplayManager.Instance.player.CurrentLevel;

            // select the amount required for the randomly selected product using the available amount on the current level
            requiredProduct.product = productsAvailable[randomProductWanted].product;
            requiredProduct.amount = productsAvailable[randomProductWanted].amountPerLevel[productLevel];

            order.defaultProductsRequired.Add(new ProductAmount(requiredProduct.product,requiredProduct.amount));
            order.productsRequired.Add(new ProductAmount(requiredProduct.product, requiredProduct.amount));
            order.giveProductReward.Add(productsAvailable[randomProductWanted].giveReward);
            order.requiredProductIds.Add(requiredProduct.product.id);
        }

        order.status = BuildingComponentAsset_Workshop.OrderStatus.Unlocked;
        // The int overload is used here too, so maxDuration itself is never picked.
        order.duration = UnityEngine.Random.Range(workshopAsset.requirementsPerLevel[level].minDuration, workshopAsset.requirementsPerLevel[level].maxDuration);
        // An order gets as many rewards as it has required product entries.
        order.rewards = GenerateRewards(requireCount);
        foreach (ProductAmount reward in order.rewards)
        {
            order.defaultRewards.Add(new ProductAmount(reward.product, reward.amount));
            order.rewardProductIds.Add(reward.product.id);
        }

        return order;
    }

    /// <summary>
    /// Uses every required product of the current scripted order at its fixed amount. Each rewarded
    /// product gets amount 1. Tutorial ids are copied only when the order is marked for the
    /// tutorial.
    /// </summary>
    private OrderData GenerateCustomOrder()
    {
        OrderData order = new OrderData();
        order.status = BuildingComponentAsset_Workshop.OrderStatus.Unlocked;

        // Get custom products
        productsAvailable = new List<ProductData>();
        for (int i = 0; i < workshopAsset.customOrders[ordersGenerated - 1].requiredProducts.Count; i++)
        {
            // Each product's give reward is looked up by id in the asset's regular product list.
            productsAvailable.Add(new ProductData(workshopAsset.customOrders[ordersGenerated - 1].requiredProducts[i], GetProductGiveReward(workshopAsset.customOrders[ordersGenerated - 1].requiredProducts[i].product)));
        }

        for (int i = 0; i < productsAvailable.Count; i++)
        {
            ProductAmount requiredProduct = new ProductAmount();

            
            // select the amount required for the product
            requiredProduct.product = productsAvailable[i].product;
            requiredProduct.amount = productsAvailable[i].amountPerLevel[0];

            order.defaultProductsRequired.Add(new ProductAmount(requiredProduct.product, requiredProduct.amount));
            order.productsRequired.Add(new ProductAmount(requiredProduct.product, requiredProduct.amount));
            order.giveProductReward.Add(productsAvailable[i].giveReward);
            order.requiredProductIds.Add(requiredProduct.product.id);
        }

        if(workshopAsset.customOrders[ordersGenerated - 1].usedForTutorial)
        {
            for (int i = 0; i < workshopAsset.customOrders[ordersGenerated - 1].tutorialItemIds.Count; i++)
            {
                order.productsTutorialIds.Add(workshopAsset.customOrders[ordersGenerated - 1].tutorialItemIds[i]);
            }
        }

        // Get custom products reward
        order.rewards = new List<ProductAmount>();
        for (int i = 0; i < workshopAsset.customOrders[ordersGenerated - 1].rewardedProducts.Count; i++)
        {
            order.rewards.Add(new ProductAmount(workshopAsset.customOrders[ordersGenerated - 1].rewardedProducts[i], 1));
        }

        foreach (ProductAmount reward in order.rewards)
        {
            order.defaultRewards.Add(new ProductAmount(reward.product, reward.amount));
            order.rewardProductIds.Add(reward.product.id);
        }

        order.duration = workshopAsset.customOrders[ordersGenerated - 1].duration;
        buildingInstance.Save();

        return order;
    }

    /// <summary>
    /// Returns the asset's own Cost instance, or a new empty Cost when the product is not listed
    /// there.
    /// </summary>
    private Cost GetProductGiveReward(ProductAsset product)
    {
        for(int i = 0; i < workshopAsset.productsAvailable.Count; i++)
        {
            if (workshopAsset.productsAvailable[i].product.id == product.id)
                return workshopAsset.productsAvailable[i].giveReward;
        }

        return new Cost();
    }

    /// <summary>
    /// Weighted draw, repeated count times, each giving one unit. Example: weights 0.5, 0.3 and 0.2
    /// give total 1.0; a roll of 0.65 picks index 1.
    /// </summary>
    private List<ProductAmount> GenerateRewards(int count)
    {
        List<ProductAmount> rewards = new List<ProductAmount>();

        float total = 0f;
        foreach (RewardProduct rewardProduct in workshopAsset.rewards)
        {
            total += rewardProduct.dropChance;
        }

        for (int i = 0; i < count; i++)
        {
            // The float overload of Random.Range includes both ends, so the roll can equal total.
            int randomResult = GetRandomReward(UnityEngine.Random.Range(0f, total));
            rewards.Add(new ProductAmount(workshopAsset.rewards[randomResult].product, 1));
        }

        return rewards;
    }

    /// <summary>
    /// Subtracts each weight until the rest fits within the current one. Example: 0.65 minus 0.5
    /// leaves 0.15, which fits within 0.3, so the index is 1. The caller must keep percent between
    /// 0 and the weight total.
    /// </summary>
    private int GetRandomReward(float percent)
    {
        int index = 0;
        while (percent > workshopAsset.rewards[index].dropChance)
        {
            percent -= workshopAsset.rewards[index].dropChance;
            index++;
        }

        return index;
    }

    //store available products, choosing from all available to current player level
    private void GetAvailableProducts(int level = -1)
    {
        productsAvailable = new List<ProductData>();

        foreach (ProductData product in workshopAsset.productsAvailable)
        {
            if (level != -1)
            {
                //get the max product level
                level = (GameplayManager.Instance.player.CurrentLevel >= product.amountPerLevel.Count) ? product.amountPerLevel.Count - 1 : GameplayManager.Instance.player.CurrentLevel;
            }

            if (product.product.CanBeProduce(-1))
            {
                if (level == -1 || product.amountPerLevel[level] > 0)
                {
                    productsAvailable.Add(new ProductData(product));
                }
            }
        }
    }

    /// <summary>
    /// Recomputes the give-product star once construction is finished.
    /// </summary>
    public override void OnFinishBuilding()
    {
        base.OnFinishBuilding();
        CheckStarGiveProductNotification();
    }

    /// <summary>
    /// A level-up can open slots, so Locked slots are regenerated before the star is rechecked.
    /// </summary>
    private void CheckStarGiveProductOnLevelUp(System.Object arg0)
    {
        RefreshOrders();
        CheckStarGiveProductNotification();
    }

    // Save as Json object
    public override string SaveToString()
    {
        // Returns an empty string while the managers do not exist.
        if (GameplayManager.Instance == null)
            return string.Empty;
        if (BuildingManager.Instance == null)
            return string.Empty;

        Helper helper = new Helper();

        // Only logs; the save still goes ahead with the data as it is.
        if (orders.Count > 0 && orders[0].productsRequired.Count > 0 && orders[0].productsRequired[0].product == null)
        {
            Debug.LogError("Wrong workshop save data, try to fix");
        }

        helper.Init(this.orders, this.slotsBought, ordersGenerated);

        var json = JsonUtility.ToJson(helper);
        // LoadFromString must apply Util.DecodeJson to reverse this encoding.
        json = Util.EncodeJson(json);

        return json;
    }

    // Load from Json
    public override void LoadFromString(string strVal)
    {
        Helper helper = new Helper();

        var jsonString = Util.DecodeJson(strVal);

        // Overwrites a fresh Helper, so fields missing from the JSON keep Helper's defaults.
        JsonUtility.FromJsonOverwrite(jsonString, helper);

        this.orders = new List<OrderData>(helper.orders);
        ordersGenerated = helper.ordersGenerated;

        // If the first order's id list does not match its product list, all orders and slots are
        // cleared. AfterLoad then sees fewer orders than slots and rebuilds them from scratch.
        if (orders.Count > 0 && orders[0].requiredProductIds.Count != orders[0].productsRequired.Count)
        {
            orders = new List<OrderData>();
            slotsBought = new List<bool>();
            return;
        }

        for (int i = 0; i < orders.Count; i++)
        {
            if (orders[i].rewardProductIds != null)
            {
                for (int j = 0; j < orders[i].rewardProductIds.Count; j++)
                {
                    // Relinks by index, so each id list must line up with its product lists. Both
                    // generators build them in step.
                    ProductAsset product = LevelManager.Instance.builderAsset.GetProductById(orders[i].rewardProductIds[j]);
                    orders[i].rewards[j].product = product;
                    orders[i].defaultRewards[j].product = product;
                }
            }

            if(orders[i].defaultRewards != null)
            {
                for (int j = 0; j < orders[i].requiredProductIds.Count; j++)
                {
                    ProductAsset product = LevelManager.Instance.builderAsset.GetProductById(orders[i].requiredProductIds[j]);
                    orders[i].productsRequired[j].product = product;
                    orders[i].defaultProductsRequired[j].product = product;
                }
            }
        }

        // Slot flags are restored only on the path that keeps the loaded orders.
        this.slotsBought = new List<bool>(helper.slotsBought);
    }


    /* -------------------------
	 * Business Logic
	 */

    public double OrderElapsedTime(OrderData order)
    {
        // A -1 start gives -1 elapsed time. The result is also written into order.elapsedTime.
        // Example: start 1000 and now 1060 give 60.
        if (order.startTime == -1)
            order.elapsedTime = -1;
        else
            order.elapsedTime = TimeManager.UtcTime - order.startTime;

        return order.elapsedTime;
    }

    /// <summary>
    /// Returns false and shows a storage-full message if the reward does not fit. Otherwise it
    /// stores the reward and sets its amount to zero.
    /// </summary>
    public bool CollectReward(int orderID, int rewardID)
    {
        if (!StorageManager.Instance.CanStoreProduct(orders[orderID].rewards[rewardID].product, orders[orderID].rewards[rewardID].amount))
        {
            WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.StorageFull, new MessageBox.MessageBoxData(orders[orderID].rewards[rewardID], false), null, null, null, 0f);
            return false;
        }

        StorageManager.Instance.StoreProduct(orders[orderID].rewards[rewardID], false);
        if(NWPDDNA.Instance)
        {
            NWPDDNA.Instance.SendWorkshopReceiveProduct(orders[orderID].rewards[rewardID]);
        }
        orders[orderID].rewards[rewardID].amount = 0;

        bool completed = true;
        // Counts rewards already at zero, including the one just taken. A count of 1 or less means
        // this was the first collection, so the order's collect analytics is sent once. Example:
        // with three rewards, the first collect counts 1 and sends; the second counts 2 and does
        // not.
        int previousCompleted = 0;
        foreach (ProductAmount productAmount in orders[orderID].rewards)
        {
            if(productAmount.amount == 0)
            {
                previousCompleted++;
            }
            if (productAmount.amount > 0)
            {
                completed = false;
            }
        }

        if(previousCompleted <= 1)
        {
            if(NWPDDNA.Instance)
            {
                NWPDDNA.Instance.SendWorkshopCollectOrder(orders[orderID].defaultRewards);
            }
        }

        if (completed)
        {
            TutorialManager.TriggerCollectComplete();
            // Once every reward is taken, the same slot gets a fresh order, which may be Locked.
            orders[orderID] = GenerateNewOrder(orderID);
            UpdateOrderHud(orderID, true);
        }

        buildingInstance.Save();

        return true;
	}

	/// <summary>
	/// Does nothing unless the open HUD is a WorkshopHud, so callers may use it whether or not that
	/// window is showing.
	/// </summary>
	public void UpdateOrderHud(int orderID, bool animated)
	{
        WorkshopHud hud = BuildingManager.Instance.currentHud as WorkshopHud;
        if (hud == null)
			return;

		hud.UpdateOrder(orderID, animated);
	}

    public void RefreshOrderProducts(int orderID)
    {
        WorkshopHud hud = BuildingManager.Instance.currentHud as WorkshopHud;
        if (hud == null)
            return;

        hud.UpdateRequiredListProducts(orderID);
    }
    
	/// <summary>
	/// When the player is below the first slot's unlock level, shows the locked message with that
	/// level and returns true; otherwise returns false.
	/// </summary>
	public override bool ProcessTap()
	{
        if (GameplayManager.Instance.player.CurrentLevel < workshopAsset.unlockOrderLevel[0].unlockLevel)
        {
            MessageBox.MessageBoxData messageBoxData = new MessageBox.MessageBoxData();
            messageBoxData.messageParams.Add(workshopAsset.unlockOrderLevel[0].unlockLevel.ToString());
            WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.ActionLocked, messageBoxData, null, null, null, 0f);
            return true;
        }

		return false;
	}

    public void BuySlot(int slotID)
    {
        // Out-of-range slot IDs are ignored. The slot's cost must have at least one mainCosts
        // entry, since only the first is charged.
        if (slotID >= slotsBought.Count)
            return;

        buySlotIndex = slotID;

        // When TestConvertProducts returns false, the cost is deducted here and the slot is bought
        // at once. Otherwise buying is left to the BuySlotImpl callback passed to it.
        if (!StorageManager.Instance.TestConvertProducts( workshopAsset.unlockOrderLevel[buySlotIndex].cost.mainCosts[0] , BuySlotImpl,
                NWPDDNA.TransactionEvent.SELL, true, false))
        {
            StorageManager.Instance.DeductCost(workshopAsset.unlockOrderLevel[buySlotIndex].cost.mainCosts[0]);
            BuySlotImpl();
            return;
        }
    }

    /// <summary>
    /// Marks the slot bought, then RefreshOrders gives its Locked order a real one if the level
    /// allows.
    /// </summary>
    private void BuySlotImpl()
    {
        slotsBought[buySlotIndex] = true;
        RefreshOrders();
        UpdateOrderHud(buySlotIndex, true);
    }

    private void Update()
    {
        if (orders == null)
            return;

        nextAnimationState = AnimationState.None;
        ordersStatuses.Clear();

        for (int i = 0; i < orders.Count; i++)   
        {
            // The statuses of all orders are gathered so SetAnimationStatus can pick one state for
            // the whole building.
            ordersStatuses.Add(orders[i].status);

            if (orders[i].status != BuildingComponentAsset_Workshop.OrderStatus.Bussy)
                continue;
        }

        nextAnimationState = SetAnimationStatus(ordersStatuses);
		// The animator is written only when the state changes, not every frame.
		if (nextAnimationState != currentAnimationState)
		{
			currentAnimationState = nextAnimationState;
			this.buildingInstance.model.productionAnimator.SetInteger("State", (int)currentAnimationState);
		}

        CheckStarCollectNotification();
    }

	// Finishes order if a time is finished
    public void FinishOrder(int orderID)
    {
        // Marks the order Done only after its elapsed time reaches its duration; calls any earlier
        // do nothing.
        if (OrderElapsedTime(orders[orderID]) >= orders[orderID].duration)
        {
            UpdateOrderStatus(orderID, BuildingComponentAsset_Workshop.OrderStatus.Done);
            UpdateOrderHud(orderID, true);
        }
    }

	/// <summary>
	/// Done takes priority over Bussy, Bussy over Unlocked, and otherwise Locked, which also covers
	/// an empty list. Example: Locked, Bussy and Done together give Complete.
	/// </summary>
	public AnimationState SetAnimationStatus(List<BuildingComponentAsset_Workshop.OrderStatus> workStatus)
	{
        if (workStatus.Contains(BuildingComponentAsset_Workshop.OrderStatus.Done))
            return AnimationState.Complete;

        if (workStatus.Contains(BuildingComponentAsset_Workshop.OrderStatus.Bussy))
            return AnimationState.Working;

        if (workStatus.Contains(BuildingComponentAsset_Workshop.OrderStatus.Unlocked))
            return AnimationState.Idle;

        return AnimationState.Locked;
    }

    public void UpdateOrderStatus(int orderID, BuildingComponentAsset_Workshop.OrderStatus newStatus)
    {
        // Every status change is saved straight away.
        orders[orderID].status = newStatus;
        buildingInstance.Save();
    }
}
