/*
 * Defines an event quest: each target pairs an event type with a count, title, counting mode and
 * sprite. Completion is read from the status entries QuestManager returns for this asset.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "NewEventQuestAsset", menuName = "Quest/EventQuestAsset", order = 2)]
public class EventQuestAsset : SimpleQuestAsset
{
    [HeaderAttribute("Event Quest Asset")]
    public List<EventData> eventList = null;

    [System.Serializable]
    public class EventData
    {
        public Statistics.EventOpType eventType;
        public int count = 0;
        public string title = null;
        public SimpleQuestAsset.Mode mode = SimpleQuestAsset.Mode.StartingNow;
        public Sprite eventSprite = null;
    }

    public override bool CheckForCompletion()
    {
        var list = QuestManager.Instance.GetQuestStatus(this);
        foreach (var item in list)
        {
            // Every entry must be flagged done; an empty status list counts as complete.
            if(!item.bDone)
                return false;
        }
        return true;
    }
}
