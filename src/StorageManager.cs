using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's products and currencies. Each product has one storage item, saved through
/// SerializationManager whenever its amount changes. What counts against the capacity of the
/// storage buildings, and where hero items and population are kept, is decided by each product's
/// ProductBehavior. Missing goods can be bought with the premium currency (alternateCost).
/// </summary>
public class StorageManager : MonoBehaviour
{
	public class StorageItem
	{
		public ProductAmount productAmount;

		public StorageItem(ProductAsset product, int amount)
		{
			productAmount = new ProductAmount(product, amount);
		}
	}

	/// <summary>
	/// The premium currency, used to buy missing goods and to speed up timers.
	/// </summary>
	public ProductAsset alternateCost;

	/// <summary>
	/// Price of one unit of a product whose Cost lists no alternate cost in the premium currency.
	/// </summary>
	public int defaultAlternateUnitCost = 1;

	/// <summary>
	/// Multipliers applied to a product's base reward when it is sold from storage.
	/// </summary>
	public List<ProductAmountF> sellRewardMultiplier = new List<ProductAmountF>();

	public TokenPackagesAsset tokenPackages;

	[NonSerialized]
	public List<StorageItem> storageItemList = new List<StorageItem>();

	/// <summary>
	/// Storage buildings add themselves when created; destroyed ones are dropped when capacity is
	/// read.
	/// </summary>
	[NonSerialized]
	public List<BuildingComponent_Storage> storageBuildingList = new List<BuildingComponent_Storage>();

	/// <summary>
	/// Hero items are stored to and taken from these heroes.
	/// </summary>
	[NonSerialized]
	public List<HeroActor> activeHeroes = new List<HeroActor>();

	static StorageManager ms_instance;
	public static StorageManager Instance { get { return ms_instance; } }

	static readonly ProductBehavior ms_defaultBehavior = new ProductBehavior();

	/// <summary>
	/// Set while the XP gives a higher level than the player's; OnLevelUp clears it.
	/// </summary>
	bool m_bLevelUpPending;

	public BuilderAsset builderAsset
	{
		get { return MainGameObject.Instance.mainDlcAsset.builderAsset; }
	}

	void Awake()
	{
		if (ms_instance == null)
		{
			ms_instance = this;
			// A cancelled build or upgrade sends its costs back as a refund.
			EventManager.AddEventListener(EventManager.EventTypes.REFUND, OnRefund);
		}
		else if (ms_instance != this)
		{
			Destroy(this);
		}
	}

	void OnRefund(object costs)
	{
		Store((List<ProductAmount>)costs);
	}

	void OnDestroy()
	{
		if (ms_instance == this)
		{
			ms_instance = null;
		}
	}

	/// <summary>
	/// A product without a behaviour set is treated as the plain ProductBehavior.
	/// </summary>
	ProductBehavior GetBehavior(ProductAsset product)
	{
		ProductBehavior behavior = (product.behavior == null) ? null : product.behavior.GetObject();
		return (behavior != null) ? behavior : ms_defaultBehavior;
	}

	/// <summary>
	/// Replaces the items with the saved ones; rows of products no longer in the builder asset are
	/// skipped. The player's level is then checked against the XP just loaded.
	/// </summary>
	public void LoadStorageItems()
	{
		storageItemList.Clear();
		foreach (SerializationData_Storage data in SerializationManager.Instance.LoadProducts())
		{
			ProductAsset product = builderAsset.GetProductById(data.productId);
			if (product != null)
			{
				GetStorageProductAmount(product).amount = data.amount;
			}
		}

		GameplayManager.Instance.player.Load();
	}

	public void SerializeStorageData(ProductAsset product)
	{
		SerializationData_Storage data = new SerializationData_Storage(product.id, GetStorageItemAmount(product));
		data.databaseId = product.databaseId;
		SerializationManager.Instance.SerializeData(data);
	}

	/// <summary>
	/// The live amount of the product's storage item, created empty on first use, so changes to it
	/// change the storage.
	/// </summary>
	public ProductAmount GetStorageProductAmount(ProductAsset product)
	{
		StorageItem item = storageItemList.Find(x => x.productAmount.product == product);
		if (item == null)
		{
			item = new StorageItem(product, 0);
			storageItemList.Add(item);
		}
		return item.productAmount;
	}

	/// <summary>
	/// The amount in the storage item itself, whatever the product's behaviour.
	/// </summary>
	public int GetStorageItemAmount(ProductAsset product)
	{
		StorageItem item = storageItemList.Find(x => x.productAmount.product == product);
		return (item == null) ? 0 : item.productAmount.amount;
	}

	/// <summary>
	/// The amount the player has of a product, as its behaviour counts it. Without a product, the
	/// storage space in use.
	/// </summary>
	public int GetStoredAmount(ProductAsset product = null)
	{
		if (product != null)
		{
			return GetBehavior(product).GetAmount(product);
		}

		int amount = 0;
		foreach (StorageItem item in storageItemList)
		{
			amount += GetBehavior(item.productAmount.product).GetStorageAmount(item.productAmount.product);
		}
		return amount;
	}

	public int GetTotalStorageSpace()
	{
		storageBuildingList.RemoveAll(x => x == null);
		int capacity = 0;
		foreach (BuildingComponent_Storage storage in storageBuildingList)
		{
			capacity += storage.capacity;
		}
		return capacity;
	}

	public int GetAvailableStorageSpace()
	{
		return GetTotalStorageSpace() - GetStoredAmount();
	}

	public bool RequiresStorage(ProductAsset product)
	{
		return GetBehavior(product).RequiresStorage();
	}

	public int GetParkPopulation()
	{
		return GetStorageItemAmount(builderAsset.populationCurrencyProduct);
	}

	public bool CanStoreProduct(ProductAsset product, int amount)
	{
		return GetBehavior(product).CanStore(product, amount);
	}

	/// <summary>
	/// Everything needing storage must fit at once, and every product's behaviour must accept it.
	/// </summary>
	public bool CanStore(List<ProductAmount> productList)
	{
		int space = 0;
		foreach (ProductAmount productAmount in productList)
		{
			if (productAmount == null || productAmount.product == null)
			{
				continue;
			}
			if (RequiresStorage(productAmount.product))
			{
				space += productAmount.amount;
			}
			else if (!CanStoreProduct(productAmount.product, productAmount.amount))
			{
				return false;
			}
		}
		return space <= GetAvailableStorageSpace();
	}

	/// <summary>
	/// Stores without checking the capacity: callers check CanStore first. Hero items go to the
	/// active heroes. XP may raise the player's level. bRefresh false leaves the top bar to the
	/// reward display that the caller shows.
	/// </summary>
	public void StoreProduct(ProductAsset product, int amount, bool bRefresh = true)
	{
		if (product == null || amount == 0)
		{
			return;
		}

		if (GetBehavior(product).IsHeroProduct())
		{
			foreach (HeroActor hero in activeHeroes)
			{
				hero.UpdateAmount(product, amount);
			}
		}
		else
		{
			GetStorageProductAmount(product).amount += amount;
			SerializeStorageData(product);
		}

		EventManager.TriggerEvent(EventManager.EventTypes.PRODUCT_STORED, new ProductAmount(product, amount));
		if (bRefresh)
		{
			RefreshTopBar();
		}
		if (GameplayManager.Instance != null && product == GameplayManager.Instance.xpProduct)
		{
			OnLevelUp();
		}
	}

	public void StoreProduct(ProductAmount productAmount, bool bRefresh = true)
	{
		if (productAmount != null)
		{
			StoreProduct(productAmount.product, productAmount.amount, bRefresh);
		}
	}

	public void Store(List<ProductAmount> productList)
	{
		foreach (ProductAmount productAmount in productList)
		{
			StoreProduct(productAmount, false);
		}
		RefreshTopBar();
	}

	public void SetAmountTo(ProductAsset product, int amount)
	{
		StoreProduct(product, amount - GetStorageItemAmount(product));
	}

	/// <summary>
	/// The behaviour decides what is taken: population and non-consumable products stay.
	/// </summary>
	public void ConsumeProduct(ProductAsset product, int amount)
	{
		GetBehavior(product).ConsumeProduct(product, amount);
		RefreshTopBar();
	}

	/// <summary>
	/// Repeated products are added up before the check. A null cost, or one without a product, is
	/// free.
	/// </summary>
	public bool CanAfford(List<ProductAmount> cost)
	{
		Dictionary<ProductAsset, int> totals = new Dictionary<ProductAsset, int>();
		foreach (ProductAmount productAmount in cost)
		{
			if (productAmount != null && productAmount.product != null)
			{
				int total;
				totals.TryGetValue(productAmount.product, out total);
				totals[productAmount.product] = total + productAmount.amount;
			}
		}
		foreach (KeyValuePair<ProductAsset, int> total in totals)
		{
			if (GetStoredAmount(total.Key) < total.Value)
			{
				return false;
			}
		}
		return true;
	}

	public bool CanAfford(ProductAmount cost)
	{
		return CanAfford(new List<ProductAmount>() { cost });
	}

	public bool CanAfford(ProductAsset product, int amount)
	{
		return CanAfford(new ProductAmount(product, amount));
	}

	public bool CanAfford(Cost cost)
	{
		return cost == null || CanAfford(cost.mainCosts);
	}

	/// <summary>
	/// Takes the whole cost, or nothing when it can't be afforded.
	/// </summary>
	public bool DeductCost(List<ProductAmount> cost)
	{
		if (!CanAfford(cost))
		{
			return false;
		}
		foreach (ProductAmount productAmount in cost)
		{
			if (productAmount != null && productAmount.product != null && productAmount.amount != 0)
			{
				ConsumeProduct(productAmount.product, productAmount.amount);
			}
		}
		return true;
	}

	public bool DeductCost(ProductAmount cost)
	{
		return DeductCost(new List<ProductAmount>() { cost });
	}

	public bool DeductCost(Cost cost)
	{
		return cost == null || DeductCost(cost.mainCosts);
	}

	/// <summary>
	/// The part of each required amount that the player lacks. Example: 10 required with 4 held
	/// gives 6.
	/// </summary>
	public List<ProductAmount> GetNeededProducts(List<ProductAmount> productList)
	{
		List<ProductAmount> neededList = new List<ProductAmount>();
		foreach (ProductAmount productAmount in productList)
		{
			if (productAmount == null || productAmount.product == null)
			{
				continue;
			}
			int needed = productAmount.amount - GetStoredAmount(productAmount.product);
			if (needed > 0)
			{
				neededList.Add(new ProductAmount(productAmount.product, needed));
			}
		}
		return neededList;
	}

	/// <summary>
	/// The part of each required amount that the player holds. Example: 10 required with 4 held
	/// gives 4.
	/// </summary>
	public List<ProductAmount> GetProductsAvailable(List<ProductAmount> productList)
	{
		List<ProductAmount> availableList = new List<ProductAmount>();
		foreach (ProductAmount productAmount in productList)
		{
			if (productAmount == null || productAmount.product == null)
			{
				continue;
			}
			int available = Mathf.Min(productAmount.amount, GetStoredAmount(productAmount.product));
			if (available > 0)
			{
				availableList.Add(new ProductAmount(productAmount.product, available));
			}
		}
		return availableList;
	}

	/// <summary>
	/// The premium currency price of the goods missing from the list; the goods held are not
	/// priced. A unit costs the product's alternate cost in the premium currency.
	/// </summary>
	public ProductAmount GetAlternateCost(List<ProductAmount> productList)
	{
		int price = 0;
		foreach (ProductAmount needed in GetNeededProducts(productList))
		{
			ProductAmount unitCost = (needed.product.cost == null) ? null : needed.product.cost.alternateCosts.Find(x => x.product == alternateCost);
			price += needed.amount * ((unitCost != null) ? unitCost.amount : defaultAlternateUnitCost);
		}
		return new ProductAmount(alternateCost, price);
	}

	/// <summary>
	/// Returns false when nothing is missing, and the caller pays as usual. Otherwise the player is
	/// asked to buy the missing goods with the premium currency (the list of goods is shown with
	/// bShowProducts) and true is returned; onConverted runs after the yes. With bDeduct the goods
	/// held and the premium price are taken first; without it onConverted pays. When even the
	/// premium price can't be paid, only that is shown.
	/// </summary>
	public bool TestConvertProducts(List<ProductAmount> cost, MessageBox.OnBtnDelegate onConverted, NWPDDNA.TransactionEvent transactionEvent, bool bDeduct = false, bool bShowProducts = false)
	{
		List<ProductAmount> neededList = GetNeededProducts(cost);
		if (neededList.Count == 0)
		{
			return false;
		}

		ProductAmount price = GetAlternateCost(cost);
		if (!CanAfford(GetConvertedCost(cost)))
		{
			WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(price, false), null, null, null);
			return true;
		}

		MessageBox.MessageBoxData data = bShowProducts ? new MessageBox.MessageBoxData(neededList, false) : new MessageBox.MessageBoxData();
		data.buttonProduct = price;
		WindowManager.Instance.messageBox.ShowMessageByAction(bShowProducts ? MessageBox.MessageActionType.RequiredProducts : MessageBox.MessageActionType.AlternateCost, data,
			delegate ()
			{
				// Worked out again, as the storage may have changed while the box was open.
				if (bDeduct && !DeductCost(GetConvertedCost(cost)))
				{
					WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(GetAlternateCost(cost), false), null, null, null);
					return;
				}
				if (onConverted != null)
				{
					onConverted();
				}
			}, null, null);
		return true;
	}

	public bool TestConvertProducts(ProductAmount cost, MessageBox.OnBtnDelegate onConverted, NWPDDNA.TransactionEvent transactionEvent, bool bDeduct = false, bool bShowProducts = false)
	{
		return TestConvertProducts(new List<ProductAmount>() { cost }, onConverted, transactionEvent, bDeduct, bShowProducts);
	}

	/// <summary>
	/// What a cost comes to when the missing goods are bought: the goods held plus the premium
	/// price.
	/// </summary>
	List<ProductAmount> GetConvertedCost(List<ProductAmount> cost)
	{
		List<ProductAmount> convertedCost = GetProductsAvailable(cost);
		convertedCost.Add(GetAlternateCost(cost));
		return convertedCost;
	}

	/// <summary>
	/// Only the given hero is active from now on.
	/// </summary>
	public void SetActiveHero(HeroActor hero)
	{
		activeHeroes.Clear();
		if (hero != null)
		{
			activeHeroes.Add(hero);
		}
	}

	public int GetActiveHeroesAmount(ProductAsset product)
	{
		int amount = 0;
		foreach (HeroActor hero in activeHeroes)
		{
			amount += hero.inventory.GetAmount(product);
		}
		return amount;
	}

	/// <summary>
	/// Raises the player's level one step toward the level the XP gives, opens the level-up
	/// window and pays that level's rewards, once. While that window is open the next
	/// step waits (Update tries again each frame), so every listener and the window see each level
	/// once and in order; nothing happens when the level is unchanged.
	/// </summary>
	public void OnLevelUp()
	{
		Player player = GameplayManager.Instance.player;
		string windowId = GameplayManager.Instance.levelUpWindowId.Value;
		m_bLevelUpPending = player.CurrentLevel < builderAsset.GetLevelForXP(player.CurrentXP);
		if (!m_bLevelUpPending || WindowManager.Instance.IsWindowOpened(windowId))
		{
			return;
		}

		player.CurrentLevel++;
		GameplayManager.Instance.unlockedManager.OnLevelUp();
		QuestManager.Instance.OnLevelUp();
		foreach (BuildingInstance building in BuildingManager.Instance.buildingList)
		{
			foreach (BuildingComponent_Tutorial tutorial in building.GetComponents<BuildingComponent_Tutorial>())
			{
				tutorial.OnLevelUp();
			}
		}
		EventManager.TriggerEvent(EventManager.EventTypes.LEVELUP, player.CurrentLevel);
		WindowManager.Instance.OpenWindow(windowId, 0);
		Store(builderAsset.xpLevels[player.CurrentLevel].rewards);
	}

	void Update()
	{
		if (m_bLevelUpPending)
		{
			OnLevelUp();
		}
	}

	void RefreshTopBar()
	{
		if (MainGameObject.Instance != null && MainGameObject.Instance.topBar != null)
		{
			MainGameObject.Instance.topBar.Refresh();
		}
	}
}
