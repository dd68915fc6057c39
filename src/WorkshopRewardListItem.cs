using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

//*
// Reward List Item.
//      This Panel include all possible rewards to recieve when an Order gets compleated. It shows the following items
// 		- Reward icon - Icon of the Product that is going to be rewarded
// 		- Reward name - Name of the product that is going to be rewarded
// 		- Reward quantity - Item Quantity of the product

// States
//		- Not Collected - This player has not recieved the rewards. This state must show a message or animation
//		- Collected - The product was already recieved by the player. An animation shows it is spending on the Player.

public class WorkshopRewardListItem : ListItem 
{
    //States
    public enum RewardStatus
    {
        NotCollect      = 0,
        Collected       = 1
    };

    [System.Serializable]
    public class RewardStatusData
    {
        public RewardStatus type;
        public Gfx2DRect content;
    }

    //Reward List Item - Cached data
    public class RewardItemData : Gfx2DListItemData
    {
        public ProductAmount reward;
        public int orderID;
        public bool startVisible;

        public RewardItemData(){}
        public  RewardItemData  (RewardItemData rewardItemData)
        {
            // Copies the product and amount into a new ProductAmount, so later changes to the
            // source reward do not show in this row.
            reward = new ProductAmount(rewardItemData.reward.product, rewardItemData.reward.amount);
            orderID = rewardItemData.orderID;
            itemIndex = rewardItemData.itemIndex;
            startVisible = rewardItemData.startVisible;
        }
    }

    //Cached data
    [HideInInspector]
    public RewardItemData rewardItemData;
    [HideInInspector]
    public RewardStatus status;

    //States management
    public DorlaBex.UI.UICost reward;
    public List<RewardStatusData> statusData;

    //Event on Animation
    public UnityEvent onHide;
    public UnityEvent onShow;

    //Event On Tap: Reserved to sounds 
    public UnityEvent onTap;

    public Animator animator;
    public string startFloat;

    Gfx2DRect currentPanel;
	
	// Update List Item contents
	public override void SetItem (Gfx2DListItemData itemData) 
	{
		base.SetItem(itemData);

        //Retrieve the Data
		rewardItemData = new RewardItemData(itemData as RewardItemData);
		if(data != null)
		{
			 rewardItemData.itemIndex = data.itemIndex;
		}
		data = rewardItemData;

		transform.localPosition = Vector3.zero;

        //Reset Status - Deactivate the panel
		foreach (RewardStatusData statusData in statusData) 		
			statusData.content.gameObject.SetActive (false);

        // Set Status, empty rewards are already collected
        if (rewardItemData.reward.amount == 0)
        {
            ChangeStatus(RewardStatus.Collected);
        }
        else //Regular Reward
        {
            ChangeStatus(RewardStatus.NotCollect);
            reward.costIcon.SetSprite(rewardItemData.reward.product.uiSprite);
            reward.costValue.SetText("x" + rewardItemData.reward.amount.ToString());
        }

		// Animation control - start Animation
		SetVisible(rewardItemData.startVisible);
    }

    // Animation control - start Animation
    public void SetVisible(bool visible)
    {
        if (animator != null)
            animator.SetFloat(startFloat, (visible ? 1 : 0));
    }

    //Animation control - Animations Done
    public void OnHideDone()
	{
		WorkshopHud hud = BuildingManager.Instance.currentHud as WorkshopHud;

		if(hud == null) return;

		WorkshopOrderListItem orderListItem = hud.orderList.itemList[rewardItemData.orderID] as WorkshopOrderListItem;
		orderListItem.ElementHideAnimationDone();
	}

	public void OnShowDone ()
	{
		WorkshopHud hud = BuildingManager.Instance.currentHud as WorkshopHud;

		if(hud == null) return;

		WorkshopOrderListItem orderListItem = hud.orderList.itemList[rewardItemData.orderID] as WorkshopOrderListItem;
		orderListItem.ElementShowAnimationDone();
	}

    // Force item to be selected - just the NOT COLLECTED item
    public override void Select(bool bSelect)
    {
        base.Select(bSelect);
        if (bSelect)
        {
            // Selecting a row collects it only while uncollected, so the same reward is not
            // collected twice.
            if (status == RewardStatus.NotCollect)
                OnTap();
        }
    }
	
	//Collect tap Action
	// Enable the animation to make the products go to the topBar 
	public void OnTap()
	{
        BuildingComponent_Workshop building = BuildingManager.Instance.m_selectedBuilding.GetComponent<BuildingComponent_Workshop>();
        if (building != null)
        {

            //Only run this animation when it was able to collect the product
            if (building.CollectReward(rewardItemData.orderID, rewardItemData.itemIndex))
            {
                CollectProductAnimation();
                ChangeStatus(RewardStatus.Collected);
            }
        }

        // Pass through tap event - Specially for sounds
        if (onTap != null) onTap.Invoke();

	}

	// Animation Collect: run the reward animation at topbar
	void CollectProductAnimation()
	{
		MainGameObject.Instance.topBar.DisplayReward (rewardItemData.reward, Rect2D.position);
	}

	// Change the item status
	void ChangeStatus (RewardStatus newStatus)
	{
        status = newStatus;
		// The status is stored even when no panel exists for it; the current panel is then kept.
		RewardStatusData data = statusData.Find(x => x.type == newStatus);
		if(data == null) return;
		
		if(currentPanel != null)
			currentPanel.gameObject.SetActive(false);

		currentPanel = data.content;
		currentPanel.gameObject.SetActive(true);

	}
}
