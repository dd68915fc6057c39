using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends the player's inventory through NWPDDNA once a park is loaded: the buildings on the map
/// (asset id and count) and the stored products. It sits on the analytics prefab beside NWPDDNA.
/// </summary>
public class NWPDDNAInventoryEventSender : MonoBehaviour
{
    static NWPDDNAInventoryEventSender ms_instance;
    public static NWPDDNAInventoryEventSender Instance { get { return ms_instance; } }

    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
        else if (ms_instance != this)
        {
            Destroy(this);
        }
    }

    void OnDestroy()
    {
        if (ms_instance == this)
        {
            ms_instance = null;
        }
    }

    public void Init()
    {
        if (NWPDDNA.Instance == null)
        {
            return;
        }
        Dictionary<string, int> buildingCounts = new Dictionary<string, int>();
        foreach (BuildingInstance building in BuildingManager.Instance.buildingList)
        {
            int count;
            buildingCounts.TryGetValue(building.buildingAsset.id, out count);
            buildingCounts[building.buildingAsset.id] = count + 1;
        }
        string buildings = "";
        foreach (KeyValuePair<string, int> entry in buildingCounts)
        {
            buildings += (buildings.Length > 0 ? "," : "") + entry.Key + ":" + entry.Value;
        }
        string products = "";
        foreach (StorageManager.StorageItem item in StorageManager.Instance.storageItemList)
        {
            products += (products.Length > 0 ? "," : "") + item.productAmount.product.id + ":" + item.productAmount.amount;
        }
        NWPDDNA.Instance.RecordEvent("inventory", "buildings", buildings, "products", products);
    }
}
