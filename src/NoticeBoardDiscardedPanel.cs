/*
 * Shows the cooldown of a discarded side quest and offers a paid speed-up. SetData stores the
 * quest and fills the cost and button state; Update redraws the countdown every frame and
 * refreshes the notice board once discardTime has passed. OnSpeedUp and OnAcceptedSpeedUp both
 * check affordability before spending.
 */
using UnityEngine;
using System;

public class NoticeBoardDiscardedPanel : MonoBehaviour
{
    public Gfx2DMesh_Text cooldownText;

    public Gfx2DMesh_Text costText;

    public Gfx2DMesh_Sprite costIcon;

    public Gfx2DButton speedUpButton;

    QuestManager.SideQuestData m_sideQuestData;

    public NoticeBoardWindowContent noticeBoardWindow;

    private void UpdateCooldown()
    {
        // Seconds left are discardTime minus the current UTC time, cast to Int32; the value goes
        // negative after expiry.
        Int32 refreshTime = (Int32)(m_sideQuestData.discardTime - TimeManager.UtcTime);
		cooldownText.SetText("Get New Quest In: " + Util.DurationToString(refreshTime));
    }

    public void SetData(QuestManager.SideQuestData sideQuestData)
    {
        m_sideQuestData = sideQuestData;
        UpdateCooldown();  

        costText.text = sideQuestData.speedUpAmount.ToString();
        costIcon.SetSprite(sideQuestData.speedUpProduct.uiSprite);

        speedUpButton.SetInteractive(StorageManager.Instance.CanAfford(sideQuestData.speedUpProduct, sideQuestData.speedUpAmount));
    }

    private void Update()
    {
        UpdateCooldown(); 

        // This repeats every frame while expired, until RefreshContent hides this panel.
        if(m_sideQuestData.discardTime < TimeManager.UtcTime)
        {
            noticeBoardWindow.RefreshContent();
        }
    }

    public void OnSpeedUp()
    {
       
		if(StorageManager.Instance.CanAfford(m_sideQuestData.speedUpProduct, m_sideQuestData.speedUpAmount))
        {
            OnAcceptedSpeedUp();
        }

    }
    public void OnAcceptedSpeedUp()
    {
        // Affordability is checked again because this public method can be reached without going
        // through OnSpeedUp.
        if (StorageManager.Instance.CanAfford(m_sideQuestData.speedUpProduct, m_sideQuestData.speedUpAmount))
        {
            StorageManager.Instance.ConsumeProduct(m_sideQuestData.speedUpProduct, m_sideQuestData.speedUpAmount);
            QuestManager.Instance.OnSkipSideQuest(m_sideQuestData);
			noticeBoardWindow.RefreshContent();
        }
    }

}
