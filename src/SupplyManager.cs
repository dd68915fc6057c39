using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The courier depot: one vehicle per bought slot, kept in slot order, each sent out with a cargo of
/// products that it brings back once the longest of their durations has passed. Vehicles and cargo
/// are saved per map in the profile database.
/// </summary>
public class SupplyManager : ManagerBase
{
    #region Singleton

    private static SupplyManager ms_instance;
    public static SupplyManager Instance { get { return ms_instance; } }

    #endregion

    [Serializable]
    class VehicleData
    {
        public int slotId;
        public string vehicleId;
        public double startTime;
        /// <summary>
        /// Product id per cargo cell, empty for an empty cell.
        /// </summary>
        public List<string> products = new List<string>();
    }

    [Serializable]
    class SaveData
    {
        public List<VehicleData> vehicles = new List<VehicleData>();
    }

    const string CreateTable = "CREATE TABLE IF NOT EXISTS Supplies (MapId TEXT PRIMARY KEY, Data TEXT);";

    public SupplyManagerAsset supplyManagerAsset;
    /// <summary>
    /// Fired when cargo is sent, arrives or is collected, and when vehicles change.
    /// </summary>
    public UnityEvent onCourierCargoEvent = new UnityEvent();

    public BuildingInstance suppliesBuildingInstance { get; private set; }

    private List<Vehicle> m_vehicles = new List<Vehicle>();
    private string m_loadedMapId;
    private int m_readyCount;

    // Purchase waiting for the player's confirmation (BuyVehicle, then OnBuyVehicleDelegate).
    private int m_pendingSlotId = -1;
    private VehicleAsset m_pendingVehicleAsset;

    /// <summary>
    /// The first instance becomes the singleton; a later one destroys only this component.
    /// </summary>
    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Loads the vehicles of the current map, once per map; nothing before a map is loaded.
    /// </summary>
    public override void OnInit()
    {
        string mapId = LevelManager.Instance != null ? LevelManager.Instance.CurrentMapId : null;
        if (!string.IsNullOrEmpty(mapId) && m_loadedMapId != mapId)
        {
            m_loadedMapId = mapId;
            Load();
        }
    }

    public void SetBuilding(BuildingInstance building)
    {
        suppliesBuildingInstance = building;
        OnInit();
    }

    /// <summary>
    /// Tells listeners when a vehicle's cargo has arrived.
    /// </summary>
    void Update()
    {
        int readyCount = m_vehicles.FindAll(x => x.ReadyForCollect()).Count;
        if (readyCount != m_readyCount)
        {
            m_readyCount = readyCount;
            onCourierCargoEvent.Invoke();
        }
    }

    #region Vehicles

    public Vehicle GetVehicle(int slotId)
    {
        return m_vehicles.Find(x => x.slotId == slotId);
    }

    /// <summary>
    /// Position of the slot's vehicle in the vehicle list, -1 when the slot has none.
    /// </summary>
    public int GetVehicleIndex(int slotId)
    {
        return m_vehicles.FindIndex(x => x.slotId == slotId);
    }

    public int CountVehicles(VehicleAsset vehicleAsset)
    {
        return m_vehicles.FindAll(x => x.vehicleAsset == vehicleAsset).Count;
    }

    public int GetStartSlots()
    {
        return supplyManagerAsset.startSlots;
    }

    public VehicleAsset FindVehicleAsset(string vehicleId, int slotId)
    {
        SupplyManagerAsset.SupplySlot slot = GetSlot(slotId);
        return slot == null ? null : slot.vehicles.Find(x => x.vehicleId == vehicleId);
    }

    /// <summary>
    /// The vehicle that replaces the slot's current one, null at the end of the slot's list.
    /// </summary>
    public VehicleAsset GetNextVehicleUpgrade(int slotId)
    {
        SupplyManagerAsset.SupplySlot slot = GetSlot(slotId);
        Vehicle vehicle = GetVehicle(slotId);
        if (slot == null || vehicle == null)
        {
            return null;
        }
        int idx = slot.vehicles.IndexOf(vehicle.vehicleAsset);
        return idx + 1 < slot.vehicles.Count ? slot.vehicles[idx + 1] : null;
    }

    /// <summary>
    /// 0 when there is no vehicle.
    /// </summary>
    public int GetUnlockLevelForVehicle(VehicleAsset vehicleAsset)
    {
        return vehicleAsset == null ? 0 : vehicleAsset.unlockLevel;
    }

    /// <summary>
    /// Whether the player's level allows the vehicle, with its bigger cargo.
    /// </summary>
    public bool CanBuyNewSlotsForVehicle(VehicleAsset vehicleAsset)
    {
        return vehicleAsset != null && GameplayManager.Instance.player.CurrentLevel >= vehicleAsset.unlockLevel;
    }

    /// <summary>
    /// Asks the player to confirm buying the vehicle into the slot; onConfirm then replaces the old
    /// vehicle and calls OnBuyVehicleDelegate. False when it cannot be afforded.
    /// </summary>
    public bool BuyVehicle(int slotId, string vehicleId, MessageBox.OnBtnDelegate onConfirm)
    {
        VehicleAsset vehicleAsset = FindVehicleAsset(vehicleId, slotId);
        if (vehicleAsset == null || (vehicleAsset.buyCost != null && !StorageManager.Instance.CanAfford(vehicleAsset.buyCost)))
        {
            return false;
        }
        m_pendingSlotId = slotId;
        m_pendingVehicleAsset = vehicleAsset;
        MessageBox.MessageBoxData data = vehicleAsset.buyCost != null ? new MessageBox.MessageBoxData(vehicleAsset.buyCost.mainCosts) : new MessageBox.MessageBoxData();
        data.title = vehicleAsset.vehicleName;
        WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.ConfirmAction, data, onConfirm);
        return true;
    }

    /// <summary>
    /// Pays for and adds the vehicle that BuyVehicle asked about.
    /// </summary>
    public void OnBuyVehicleDelegate()
    {
        if (m_pendingVehicleAsset == null)
        {
            return;
        }
        if (m_pendingVehicleAsset.buyCost != null)
        {
            StorageManager.Instance.DeductCost(m_pendingVehicleAsset.buyCost);
        }
        AddVehicle(new Vehicle(m_pendingVehicleAsset, m_pendingSlotId));
        Statistics.OnEventBuyVehicle(m_pendingVehicleAsset);
        m_pendingVehicleAsset = null;
        m_pendingSlotId = -1;
        OnVehiclesChanged();
    }

    public void DestroyVehicle(int vehicleIndex)
    {
        if (vehicleIndex >= 0 && vehicleIndex < m_vehicles.Count)
        {
            m_vehicles.RemoveAt(vehicleIndex);
            Save();
        }
    }

    /// <summary>
    /// Cheat: every empty slot gets its first vehicle for free.
    /// </summary>
    public void ForceUnlockVehicles()
    {
        foreach (SupplyManagerAsset.SupplySlot slot in supplyManagerAsset.supplySlots)
        {
            if (GetVehicle(slot.slotId) == null && slot.vehicles.Count > 0)
            {
                AddVehicle(new Vehicle(slot.vehicles[0], slot.slotId));
            }
        }
        OnVehiclesChanged();
    }

    #endregion

    #region Slots

    public ProductAmount GetSlotCost(int slotId)
    {
        SupplyManagerAsset.SupplySlot slot = GetSlot(slotId);
        return slot == null ? null : slot.cost;
    }

    public int GetUnlockLevelForSlot(int slotId)
    {
        SupplyManagerAsset.SupplySlot slot = GetSlot(slotId);
        return slot == null ? 0 : slot.unlockLevel;
    }

    /// <summary>
    /// An empty slot can be bought once the player reaches its level.
    /// </summary>
    public bool CanBuySlot(int slotId)
    {
        SupplyManagerAsset.SupplySlot slot = GetSlot(slotId);
        return slot != null && GetVehicle(slotId) == null && GameplayManager.Instance.player.CurrentLevel >= slot.unlockLevel;
    }

    /// <summary>
    /// The player confirmed buying the slot: it is paid for and gets its first vehicle.
    /// </summary>
    public void OnBuySlotDelegate(int slotId)
    {
        SupplyManagerAsset.SupplySlot slot = GetSlot(slotId);
        if (slot == null || slot.vehicles.Count == 0 || GetVehicle(slotId) != null)
        {
            return;
        }
        if (slot.cost != null)
        {
            if (!StorageManager.Instance.CanAfford(slot.cost))
            {
                return;
            }
            StorageManager.Instance.DeductCost(slot.cost);
        }
        AddVehicle(new Vehicle(slot.vehicles[0], slotId));
        Statistics.OnEventBuyVehicle(slot.vehicles[0]);
        OnVehiclesChanged();
    }

    #endregion

    #region Cargo

    /// <summary>
    /// Seconds the cargo travels: the longest product duration, e.g. 60 and 300 give 300.
    /// </summary>
    public int GetProductDuration(List<ProductWithDuration> products)
    {
        int duration = 0;
        foreach (ProductWithDuration product in products)
        {
            if (product != null)
            {
                duration = Mathf.Max(duration, product.duration);
            }
        }
        return duration;
    }

    /// <summary>
    /// Sends the slot's loaded vehicle out, paying the given cost.
    /// </summary>
    public void DispatchVehicle(int slotId, ProductAmount cost, MessageBox.OnBtnDelegate onDispatch)
    {
        Vehicle vehicle = GetVehicle(slotId);
        if (vehicle == null || !vehicle.HasProducts())
        {
            return;
        }
        if (cost != null && cost.amount > 0)
        {
            StorageManager.Instance.DeductCost(cost);
        }
        vehicle.startTime = TimeManager.UtcTime;
        Save();
        onCourierCargoEvent.Invoke();
        if (onDispatch != null)
        {
            onDispatch();
        }
    }

    /// <summary>
    /// Price of bringing the vehicle back at once, from the seconds it still travels.
    /// </summary>
    public ProductAmount GetSpeedUpCost(int vehicleIndex)
    {
        return GetSpeedUpCost(vehicleIndex >= 0 && vehicleIndex < m_vehicles.Count ? m_vehicles[vehicleIndex] : null);
    }

    /// <summary>
    /// Brings the vehicle back at once after the player confirms the price; during a tutorial
    /// without asking.
    /// </summary>
    public void SpeedUpVehicle(int vehicleIndex, MessageBox.OnBtnDelegate onSpeedUp)
    {
        if (vehicleIndex < 0 || vehicleIndex >= m_vehicles.Count)
        {
            return;
        }
        Vehicle vehicle = m_vehicles[vehicleIndex];
        MessageBox.OnBtnDelegate speedUp = delegate ()
        {
            ProductAmount cost = GetSpeedUpCost(vehicle);
            if (StorageManager.Instance.CanAfford(cost))
            {
                StorageManager.Instance.DeductCost(cost);
            }
            vehicle.startTime -= GetRemainingTime(vehicle);
            Save();
            onCourierCargoEvent.Invoke();
            if (onSpeedUp != null)
            {
                onSpeedUp();
            }
        };

        if (TutorialManager.HasActiveTutorial())
        {
            speedUp();
            return;
        }

        MessageBox.MessageBoxData data = new MessageBox.MessageBoxData(GetSpeedUpCost(vehicle), true);
        data.vehicle = vehicle;
        data.vehicleIndex = vehicleIndex;
        data.supplyManager = this;
        data.productAsset = supplyManagerAsset.speedUpCurrency;
        data.remainingTimeFunction = delegate () { return Mathf.CeilToInt(GetRemainingTime(vehicle)); };
        data.speedUpCostFunction = delegate () { return GetSpeedUpCost(vehicle); };
        WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.SpeedUp, data, speedUp);
    }

    /// <summary>
    /// Stores the whole cargo of an arrived vehicle and empties it; false if it has not arrived.
    /// </summary>
    public bool CollectVehicleProducts(int vehicleIndex)
    {
        Vehicle vehicle = vehicleIndex >= 0 && vehicleIndex < m_vehicles.Count ? m_vehicles[vehicleIndex] : null;
        if (vehicle == null || !vehicle.ReadyForCollect())
        {
            return false;
        }
        foreach (ProductAmount product in vehicle.GetCompactProductList())
        {
            StorageManager.Instance.StoreProduct(product, false);
            Statistics.OnEventCollectProduct(product.product, product.amount);
        }
        vehicle.InitCargo();
        Save();
        onCourierCargoEvent.Invoke();
        return true;
    }

    /// <summary>
    /// Stores the product of one cargo cell of an arrived vehicle; the vehicle is empty again once
    /// its last cell is collected.
    /// </summary>
    public bool CollectSingleProductInVehicle(int vehicleIndex, int itemIndex)
    {
        Vehicle vehicle = vehicleIndex >= 0 && vehicleIndex < m_vehicles.Count ? m_vehicles[vehicleIndex] : null;
        if (vehicle == null || !vehicle.ReadyForCollect() || itemIndex < 0 || itemIndex >= vehicle.productList.Count || vehicle.productList[itemIndex] == null)
        {
            return false;
        }
        ProductAsset product = vehicle.productList[itemIndex].productAsset;
        StorageManager.Instance.StoreProduct(product, 1, false);
        Statistics.OnEventCollectProduct(product, 1);
        vehicle.productList[itemIndex] = null;
        if (!vehicle.HasProducts())
        {
            vehicle.InitCargo();
        }
        Save();
        onCourierCargoEvent.Invoke();
        return true;
    }

    public bool CheckHasCargoToCollect()
    {
        return m_vehicles.Exists(x => x.ReadyForCollect());
    }

    /// <summary>
    /// Supplied products that the shop's cook level unlocks, e.g. for the cook level-up popup.
    /// </summary>
    public List<ProductWithDuration> GetSuppliesUnlockedAtShopCookLevel(BuildingAsset shop, int cookLevel)
    {
        BuildingAsset baseShop = shop.baseBuildingAsset != null ? shop.baseBuildingAsset : shop;
        return supplyManagerAsset.suppliedProducts.FindAll(x => x.productAsset != null && x.productAsset.IsUnlockedAtCookLevel(baseShop, cookLevel));
    }

    #endregion

    #region Helpers

    SupplyManagerAsset.SupplySlot GetSlot(int slotId)
    {
        return supplyManagerAsset.supplySlots.Find(x => x.slotId == slotId);
    }

    /// <summary>
    /// Seconds until the vehicle's cargo arrives, 0 without a travelling cargo.
    /// </summary>
    float GetRemainingTime(Vehicle vehicle)
    {
        if (vehicle == null || !vehicle.HasProducts())
        {
            return 0.0f;
        }
        return Mathf.Max(0.0f, (float)(vehicle.startTime + GetProductDuration(vehicle.productList) - TimeManager.UtcTime));
    }

    ProductAmount GetSpeedUpCost(Vehicle vehicle)
    {
        return GameplayManager.GetSpeedUpCost(supplyManagerAsset.speedUpCurrency, GetRemainingTime(vehicle), supplyManagerAsset.speedUpMultiplier);
    }

    /// <summary>
    /// Keeps the list in slot order, so a vehicle's index follows its slot's position.
    /// </summary>
    void AddVehicle(Vehicle vehicle)
    {
        int idx = m_vehicles.FindIndex(x => x.slotId > vehicle.slotId);
        m_vehicles.Insert(idx < 0 ? m_vehicles.Count : idx, vehicle);
    }

    void OnVehiclesChanged()
    {
        Save();
        onCourierCargoEvent.Invoke();
        if (BuildingManager.Instance != null)
        {
            BuildingManager.Instance.RefreshBuildingHud();
        }
    }

    void Save()
    {
        if (m_loadedMapId == null)
        {
            return;
        }
        SaveData data = new SaveData();
        foreach (Vehicle vehicle in m_vehicles)
        {
            VehicleData vehicleData = new VehicleData { slotId = vehicle.slotId, vehicleId = vehicle.vehicleAsset.vehicleId, startTime = vehicle.startTime };
            foreach (ProductWithDuration product in vehicle.productList)
            {
                vehicleData.products.Add(product == null ? string.Empty : product.productAsset.id);
            }
            data.vehicles.Add(vehicleData);
        }
        SerializationManager.Instance.Execute(CreateTable);
        SerializationManager.Instance.Execute("INSERT OR REPLACE INTO Supplies (MapId, Data) VALUES (@p0, @p1);", m_loadedMapId, JsonUtility.ToJson(data));
    }

    /// <summary>
    /// Without a save, the start slots get their first vehicle.
    /// </summary>
    void Load()
    {
        m_vehicles.Clear();
        SerializationManager.Instance.Execute(CreateTable);
        DataTable table = SerializationManager.Instance.Query("SELECT Data FROM Supplies WHERE MapId = @p0;", m_loadedMapId);
        if (table.Rows.Count == 0)
        {
            for (int i = 0; i < supplyManagerAsset.startSlots && i < supplyManagerAsset.supplySlots.Count; i++)
            {
                SupplyManagerAsset.SupplySlot slot = supplyManagerAsset.supplySlots[i];
                if (slot.vehicles.Count > 0)
                {
                    AddVehicle(new Vehicle(slot.vehicles[0], slot.slotId));
                }
            }
            return;
        }

        SaveData data = JsonUtility.FromJson<SaveData>(table.Rows[0]["Data"] as string);
        foreach (VehicleData vehicleData in data.vehicles)
        {
            VehicleAsset vehicleAsset = FindVehicleAsset(vehicleData.vehicleId, vehicleData.slotId);
            if (vehicleAsset == null)
            {
                Debug.LogError("vehicle " + vehicleData.vehicleId + " not found in slot " + vehicleData.slotId);
                continue;
            }
            Vehicle vehicle = new Vehicle(vehicleAsset, vehicleData.slotId);
            vehicle.startTime = vehicleData.startTime;
            foreach (string productId in vehicleData.products)
            {
                vehicle.productList.Add(supplyManagerAsset.suppliedProducts.Find(x => x.productAsset != null && x.productAsset.id == productId));
            }
            AddVehicle(vehicle);
        }
    }

    #endregion
}
