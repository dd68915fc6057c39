/*
 * Defines a quest made of other simple quests, finished when QuestManager marks every status entry
 * done. QuestTextItemData is a list row with an image, text and done flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestTextItemData : Gfx2DListItemData
{
    public Sprite image = null;
    public bool bDone = false;
    public string text = null;
}

[CreateAssetMenuAttribute(fileName = "NewMultiQuestAsset", menuName = "Quest/MultiQuestAsset", order = 10)]
public class MultiQuestAsset : SimpleQuestAsset
{
    [Header("Multi Quest Asset")]
    public List<SimpleQuestAsset> subQuests = null;

    public override bool CheckForCompletion()
    {
        var list = QuestManager.Instance.GetQuestStatus(this);
        foreach (var item in list)
        {
            if (!item.bDone)
                return false;
        }
        return true;
    }

    /// <summary>
    /// The base clone already sets questId to the clone's name and empties unlockQuests; this also
    /// sets every subQuests slot to null, keeping the list's count but dropping the sub-quest
    /// references.
    /// </summary>
    public override QuestAsset CloneWithLinkBroken()
    {
        QuestAsset c = base.CloneWithLinkBroken();

        MultiQuestAsset o = c as MultiQuestAsset;

        List<SimpleQuestAsset> d = o.subQuests;

        for (int i = 0; i < d.Count; ++i)
        {
            d[i] = null;
        }

        return o;
    }
}
