/*
 * Builds one list row per event quest each time the window opens, clearing the old rows first.
 * ViewQuests switches the quest filter to events and clears the current hero before opening the
 * quest window.
 */
using UnityEngine;

public class EventWindowContent : NWPWindowContent
{
    public Gfx2DListCtrl questList;

    public WindowIdEnum questWindowId;

    public override void OnOpen()
    {
        RefreshContent();
    }

    public void RefreshContent()
    {
        int numItem = QuestManager.Instance.questManagerAsset.eventQuests.Count;
        questList.Clear();
        for (int i = 0; i < numItem; i++)
        {
            // The data carries no fields here: EventListItem finds its quest through the row's
            // item index.
            Gfx2DListItemData data = new Gfx2DListItemData(); 
            questList.AddItem( data ,false ) ; 
        }
        Rect2D.RefreshLayout();
    }

    public void ViewQuests()
    {
        QuestManager.Instance.filterMode = QuestManager.FilterModeEnum._event;
        QuestManager.Instance.currentHero = null;
        WindowManager.Instance.OpenWindow(questWindowId.Value, 1);
    }
}
