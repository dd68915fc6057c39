/*
 * A row of the notice-board quest list, built from NoticeBoardQuestItemData, which wraps one side
 * quest. SetItem shows either the normal panel with requirement and reward lists, or the discarded
 * panel with a countdown. Update keeps that countdown current every frame while the quest is
 * discarded. Select colors the background: selectedColor when selected, otherwise discardedColor
 * or normalColor depending on the quest's bDiscarded flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

#region Data

public class NoticeBoardQuestItemData : Gfx2DListItemData
{
    public QuestManager.SideQuestData quest;
    

    public NoticeBoardQuestItemData() {}
    public NoticeBoardQuestItemData(QuestManager.SideQuestData _quest)
    {
        quest = _quest;

    }
}
#endregion

public class NoticeBoardQuestItem : Gfx2DListItem
{
	public Gfx2DListCtrlLite requirementsList;

	public Gfx2DListCtrlLite rewardsList;

	public Gfx2DMesh_Sprite bkgImage;

    public Gfx2DRect normalPanel;
    public Gfx2DRect discardedPanel;

    public Gfx2DMesh_Text cooldownText;
    public Color normalColor;
    public Color discardedColor;
    public Color selectedColor;


	public override void Select(bool bSelect)
    {
        // Reads the data that base.SetItem stored, so Select relies on SetItem having run first.
        NoticeBoardQuestItemData dataConv = (data as NoticeBoardQuestItemData);

        if (bSelect)
        {
            bkgImage.SetColor(selectedColor);
        }
        else
        {
            if (dataConv.quest.bDiscarded)
            {
                bkgImage.SetColor(discardedColor);
            }
            else
            {
                bkgImage.SetColor(normalColor);
            }
        }

	}

	void UpdateDiscardedCooldown(NoticeBoardQuestItemData questData)
    {
        // Remaining seconds are discardTime minus the current UTC time, cast to Int32.
        Int32 refreshTime = (Int32)(questData.quest.discardTime - TimeManager.UtcTime);
        cooldownText.SetText("New Quest In: " + Util.DurationToString(refreshTime));
    }

    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);

        NoticeBoardQuestItemData dataConv = (itemData as NoticeBoardQuestItemData);

        // For a discarded quest the lists are hidden but not cleared, so they keep their earlier
        // rows.
        if (dataConv.quest.bDiscarded)
        {
            normalPanel.gameObject.SetActive(false);
            discardedPanel.gameObject.SetActive(true);
            UpdateDiscardedCooldown(dataConv);
        }
        else
        {

            normalPanel.gameObject.SetActive(true);
            discardedPanel.gameObject.SetActive(false);

            requirementsList.Clear();
            foreach (ProductAmount ingAmount in dataConv.quest.requiredProducts)
            {
                // Both lists pass 0 as the second argument, unlike the details panel, which fills
                // in amounts.
                requirementsList.AddItem(new ProductAmountListItemData(ingAmount, 0),false);

            }

            rewardsList.Clear();
            foreach (ProductAmount rewAmount in dataConv.quest.rewardProducts)
            {
                rewardsList.AddItem(new ProductAmountListItemData(rewAmount, 0), false);

            }

        }
    }

    /// <summary>
    /// Runs every frame and reads the data set by SetItem.
    /// </summary>
    private void Update()
    {
        NoticeBoardQuestItemData dataConv = (data as NoticeBoardQuestItemData);

        if(dataConv.quest.bDiscarded == true)
        {
            UpdateDiscardedCooldown(dataConv);
        }
    }

}
