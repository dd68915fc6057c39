/*
 * Defines a vehicle quest from a list of vehicle targets with amounts, the event to count and the
 * product operation.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "NewVehicleQuestAsset", menuName = "Quest/VehicleQuestAsset", order = 4)]
public class VehicleQuestAsset : SimpleQuestAsset
{
    [Header("Vehicle Quest Asset")]
    public List<VehicleProductInfo> productList = null;
    public Statistics.EventOpType sourceEvent;
    public Statistics.ProductOpType operation;

    public override bool CheckForCompletion()
    {
        var list = QuestManager.Instance.GetQuestStatus(this);
        foreach (var item in list)
        {
            // Any entry whose totalCount still exceeds its currentCount fails the quest; an empty
            // status list passes.
            if (item.totalCount > item.currentCount)
                return false;
        }
        return true;
    }
}
public class QuestVehicleItemData : Gfx2DListItemData
{
    public VehicleAsset vehicleAsset = null;
    public int currentCount = 0;
    public int totalCount = 0;
}
