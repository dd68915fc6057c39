/*
 * Defines a hero quest from a list of hero targets and the hero operation to count.
 * QuestHeroItemData carries one hero's current and total counts for a list row.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "NewHeroQuestAsset", menuName = "Quest/HeroQuestAsset", order = 6)]
public class HeroQuestAsset : SimpleQuestAsset
{
    [Header("Hero Quest Asset")]
    public List<HeroInfo> heroList = null;

    public Statistics.HeroOpType operation;

    public override bool CheckForCompletion()
    {
        var list = QuestManager.Instance.GetQuestStatus(this);
        foreach (var item in list)
        {
            // Any entry still short of its total fails the quest; equal counts pass, and an empty
            // list passes.
            if (item.totalCount > item.currentCount)
                return false;
        }
        return true;
    }
}

public class QuestHeroItemData : Gfx2DListItemData
{
    public HeroAsset heroAsset = null;
    public Sprite defaultSprite = null;
    public int currentCount = 0;
    public int totalCount = 0;
}
