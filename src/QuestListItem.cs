/*
 * Shows one quest in a list. The data carries the quest asset and a mode, and the item fills in
 * the icon, the title and the new/completed badges from them. Selecting the item swaps both
 * backgrounds and reports the quest's analytics name through onSelectQuestItem. Update runs every
 * frame and, for timed quests, shows the remaining time, or "Expired" with the failed icon.
 */
using UnityEngine;
using DorlaBex.Utils;

public class QuestListItemData : Gfx2DListItemData
{
    public SimpleQuestAsset asset;

    public enum ModeEnum
    {
        completedQuest,
        newQuest,
        availableQuest,
        collectedQuest
    }
    public ModeEnum mode;
}


public class QuestListItem : Gfx2DListItem
{
    public Gfx2DMesh_Sprite questBkg;

    public Gfx2DMesh_Sprite questIconBkg;

    public Gfx2DMesh_Sprite questIcon;

    public Gfx2DMesh_Text questName;

    public Gfx2DMesh_Sprite newIcon;

    public Gfx2DMesh_Sprite completedIcon;

    public Gfx2DMesh_Sprite failedIcon;

    public Gfx2DMesh_Text questExirationTime;

    public UnityEngine.Sprite normalSprite;

    public UnityEngine.Sprite selectedSprite;

    public StringEvent onSelectQuestItem = new StringEvent();

    public void OnUpdateItem()
    {
        QuestListItemData data = ((QuestListItemData)this.data);
        this.questIcon.SetSprite(data.asset.sprite);
        this.questIcon.SetMaterial(data.asset.material);
        this.questName.SetText(data.asset.questTitle);
        // The available and collected modes both hide the two badges and differ only in the data.
        switch (data.mode)
        {
            case QuestListItemData.ModeEnum.availableQuest:
                this.newIcon.gameObject.SetActive(false);
                this.completedIcon.gameObject.SetActive(false);
                break;

            case QuestListItemData.ModeEnum.newQuest:
                this.newIcon.gameObject.SetActive(true);
                this.completedIcon.gameObject.SetActive(false);
                break;

            case QuestListItemData.ModeEnum.completedQuest:
                this.newIcon.gameObject.SetActive(false);
                this.completedIcon.gameObject.SetActive(true);
                break;

            case QuestListItemData.ModeEnum.collectedQuest:
                this.newIcon.gameObject.SetActive(false);
                this.completedIcon.gameObject.SetActive(false);
                break;
        }

    }

    public override void Select(bool bSelect)
    {
        base.Select(bSelect);
        this.questBkg.SetSprite(bSelect ? selectedSprite : normalSprite);
        this.questIconBkg.SetSprite(bSelect ? selectedSprite : normalSprite);

        if (bSelect)
        {
            QuestListItemData qData = ((QuestListItemData)this.data);            
            // The event fires only on selection, not on deselection.
            onSelectQuestItem.Invoke(qData.asset.AnalyticsName);
        }
    }

    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);
        // Only SetItem and Update touch the failed icon, so it is reset here before the new data
        // is shown.
        this.failedIcon.gameObject.SetActive(false);
        OnUpdateItem();
    }

	public override void RefreshContent()
	{
        OnUpdateItem();
    }

    void Update()
    {        
        QuestListItemData qData = ((QuestListItemData)this.data);
        // A positive event duration marks a timed quest. Other quests hide the timer.
        if (qData.asset.startQuest.eventDuration > 0)
        {
            this.questExirationTime.gameObject.SetActive(true);

            double endTstamp = QuestManager.Instance.GetEndTimestamp(qData.asset.startQuest.questId);
            // An end time equal to the current UTC time already counts as expired.
            if (endTstamp <= TimeManager.UtcTime)
            {
                string msg = "Expired";
                // The text is only set when it differs, so an expired item does not rewrite it
                // every frame.
                if (this.questExirationTime.text != msg)
                {
                    this.questExirationTime.SetText(msg);
                }
                this.failedIcon.gameObject.SetActive(true);
                // This hides the completed badge on every frame while the quest is expired, even
                // if RefreshContent showed it.
                this.completedIcon.gameObject.SetActive(false);
            }
            else 
            {
                // The difference is truncated to an int, for example an end of 1000.7 and a
                // current time of 900.2 gives 100.
                this.questExirationTime.SetText(Util.DurationToString((int)(endTstamp - TimeManager.UtcTime)));
            }
            
        }
        else
        {
            this.questExirationTime.gameObject.SetActive(false);
        }
    }
}
