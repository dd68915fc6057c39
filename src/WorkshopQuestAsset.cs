/*
 * Defines a workshop quest that is complete once enough requests are given or enough orders
 * fulfilled, as reported by QuestManager.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "NewWorkshopQuestAsset", menuName = "Quest/WorkshopQuestAsset")]
public class WorkshopQuestAsset : SimpleQuestAsset
{
    [Header("Workshop Quest Asset")]
    public int requirementsToGive = 0;
    public int ordersToFullfill = 0;

    public Sprite questRequestImage = null;

    public override bool CheckForCompletion()
    {
        var info = QuestManager.Instance.GetQuestStatus(this);
        // Either threshold alone completes the quest, and a threshold of zero or less is ignored;
        // with both at zero the quest never completes.
        if (requirementsToGive>0)
        {
            if (info.givenRequests >= requirementsToGive)
                return true; 
        }
        if (ordersToFullfill > 0)
        {
            if(info.fullfilledOrders >= ordersToFullfill)
                return true;
        }
        return false;
    }
}

public class WorkshopQuestItemData : Gfx2DListItemData
{
    public int givenRequests = 0;
    public int fullfilledOrders = 0;
}
