/*
 * Defines a minigame quest: each target names a minigame, an event type, a count and the stars
 * needed. Completion depends only on the done flags of the status entries QuestManager returns for
 * this asset. QuestMinigameItemData holds count, total and done state for a list row.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "NewEventQuestAsset", menuName = "Quest/MinigameQuestAsset")]
public class MinigameQuestAsset : SimpleQuestAsset
{
    [HeaderAttribute("Minigame Quest Asset")]
    public List<MinigameEventData> eventList = null;

    [System.Serializable]
    public class MinigameEventData
    {
        public Statistics.EventOpType eventType;
        public int count = 0;
        public int starsNeeded = 0;
        public MinigameIdEnum minigameId;
        public Sprite minigameSprite = null;
    }

    public override bool CheckForCompletion()
    {
        var list = QuestManager.Instance.GetQuestStatus(this);
        foreach (var item in list)
        {
            // The first entry not done returns false, so every entry must be done.
            if (!item.bDone)
                return false;
        }
        return true;
    }
}
public class QuestMinigameItemData : Gfx2DListItemData
{
    public Sprite image = null;
    public int count = 0;
    public int total = 0;
    public bool bDone = false;
}
