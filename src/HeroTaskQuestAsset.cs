/*
 * Defines a hero task quest: each target names a hero, a task and an amount, and one task
 * operation applies to all of them. QuestHeroTaskItemData holds the matching counts for a list
 * row.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "NewHeroTaskQuestAsset", menuName = "Quest/HeroTaskQuestAsset", order = 7)]
public class HeroTaskQuestAsset : SimpleQuestAsset
{
    [Header("Hero Task Quest Asset")]
    public List<HeroTaskInfo> heroTasksList = null;

    public Statistics.HeroTaskOpType operation;

    public override bool CheckForCompletion()
    {
        var list = QuestManager.Instance.GetQuestStatus(this);
        foreach (var item in list)
        {
            // Completion needs each entry's currentCount to be at least its totalCount; no entries
            // means complete.
            if (item.totalCount > item.currentCount)
                return false;
        }
        return true;
    }
}

public class QuestHeroTaskItemData : Gfx2DListItemData
{
    public HeroAsset heroAsset = null;
    public TaskAsset heroTaskAsset = null;
    public Sprite defaultSprite = null;
    public int currentCount = 0;
    public int totalCount = 0;
}
