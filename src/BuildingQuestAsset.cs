/*
 * Defines a building quest: designers list building targets, each a category, building asset or
 * sub-category with a count and an optional image, plus the building event to count. Completion is
 * read from the status entries QuestManager returns for this asset. QuestBuildingItemData holds
 * the same kind of target with current and total counts for one list row.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBuildingQuestAsset", menuName = "Quest/BuildingQuestAsset", order = 5)]
public class BuildingQuestAsset : SimpleQuestAsset
{
    [Header("Building Quest Asset")]
    public Statistics.BuildingOpType buildingEvent = Statistics.BuildingOpType.finish;

    [System.Serializable]
    public class BuildingInfo
    {
        public BuildingCategory category = null;
        public BuildingAsset building = null;
        public BuildingSubCategoryIdEnum subCategory;
        public int count = 0;
        [Tooltip("If not set use image from category or building")]
        public Sprite image = null;
    };

    public List<BuildingInfo> buildingList = null;

    public override bool CheckForCompletion()
    {
        var list = QuestManager.Instance.GetQuestStatus(this);
        foreach(var item in list)
        {
            // An entry passes once currentCount reaches totalCount, so 3 of 3 passes while 2 of 3
            // returns false at once; an empty status list yields true.
            if(item.currentCount < item.totalCount)
                return false;
        }
        return true;
    }
}

public class QuestBuildingItemData : Gfx2DListItemData
{
    public BuildingCategory category = null;
    public BuildingAsset buildingAsset = null;
    public BuildingSubCategoryIdEnum subCategory;
    public Sprite image = null;
    public int currentCount = 0;
    public int totalCount = 0;
}
