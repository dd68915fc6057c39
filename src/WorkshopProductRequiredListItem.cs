using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

// Production Requirement List Item
// This list item shows one product requirement to fulfill a specific Order
// Include the following elements:
//		- Required product icon
//		- Required product name
//		- Required product quantity
//		- Fulfilled product quantity
//		- States : Required, Fulfilled, Done
public class WorkshopProductRequiredListItem : ListItem
{
    //Stats
    public enum RequirementState
    {
        /// <summary>
        /// Idle means the player lacks the product, HasProducts means storage covers it, and Done
        /// means nothing is left to give.
        /// </summary>
        Idle = 0,
        HasProducts,
        Done
    };

    [System.Serializable]
    public class RequirementStateData
    {
        public RequirementState state;
        public Sprite backgroundImage;
    }

    //Requirement List Item - Cached data
    public class WorkshopProductRequiredItemData : Gfx2DListItemData
    {
        public ProductAmount productRequired;
        public int orderID;
        public bool startVisible;

        public WorkshopProductRequiredItemData() { }
        public WorkshopProductRequiredItemData(WorkshopProductRequiredItemData workshopProductRequiredItemData)
        {
            orderID = workshopProductRequiredItemData.orderID;
            productRequired = workshopProductRequiredItemData.productRequired;
            itemIndex = workshopProductRequiredItemData.itemIndex;
            startVisible = workshopProductRequiredItemData.startVisible;
        }
    }

    // Main Object
    public DorlaBex.UI.UICost cost;
    public List<RequirementStateData> stateData;
    public Gfx2DMesh_Sprite backgroundImage;
    public UnityEvent onHide;
    public UnityEvent onShow;

    public UnityEvent onTap;
    public Vector3 iconPosition;
    public Vector3 costValuePosition;
    public Vector2 iconSize;
    public Gfx2DRect content;
    //Animation-Controler
    public Animator animator;
    public string startFloat;

    // Internal States
    RequirementState currentState;
    ProductAmount alternateCost;
    bool firstTimeAnim;



    //Cached data
    WorkshopProductRequiredItemData workshopData;
    BuildingComponent_Workshop workshop;

    // Force the item state to be selected
    public override void Select(bool bSelect)
    {
        base.Select(bSelect);
    }

    //Add the Products to the Order - Open the popup to give a Product and Change the star
    public void OnTap ()
    {
        WorkshopHud hud = BuildingManager.Instance.currentHud as WorkshopHud;

        if (hud && currentState != RequirementState.Done)
        {

            hud.CreateGivePopup(transform.position, workshopData.productRequired, workshopData.orderID, ItemIndex);
        }

        if (onTap != null) onTap.Invoke();
    }

    // Update List Item contents
    public override void SetItem(Gfx2DListItemData itemData)
    {
        base.SetItem(itemData);
        // With no selected building the workshop HUD is closed, since taps and callbacks here rely
        // on it.
        if(BuildingManager.Instance.m_selectedBuilding == null)
        {
            WorkshopHud hud = BuildingManager.Instance.currentHud as WorkshopHud;
            if(hud) hud.Close();
        }
        // Resets the position a reused row may have kept from its last use.
        transform.localPosition = Vector3.zero;
        workshop = BuildingManager.Instance.workshopBuildingInstance.GetComponent<BuildingComponent_Workshop>();

        //Retrieve the Data
        workshopData = new WorkshopProductRequiredItemData(itemData as WorkshopProductRequiredItemData);
        if (data != null)
        {
            workshopData.itemIndex = data.itemIndex;
        }
        data = workshopData;

        UpdateState();
        SetVisible(workshopData.startVisible);
    }

    //Update the product Requirements states
    public void UpdateState ()
    {
        // An amount of zero or less means the requirement is met.
        if (workshopData.productRequired.amount <= 0)
            SetState(RequirementState.Done);
        else
            SetState(StorageManager.Instance.CanAfford(workshopData.productRequired) ? RequirementState.HasProducts : RequirementState.Idle);
    }

    // Animation control - start Animation
    public void SetVisible(bool visible)
    {
        if (animator != null)
            animator.SetFloat(startFloat, (visible ? 1 : 0));
    }

    public override void RefreshContent()
    {
        base.RefreshContent();
    }

    //Animation control - Animations Done
    public void OnHideDone()
    {
        WorkshopHud hud = BuildingManager.Instance.currentHud as WorkshopHud;

        if (hud == null) return;

        // orderID is the order's item index and is used directly as the index into the HUD order
        // list.
        WorkshopOrderListItem orderListItem = hud.orderList.itemList[workshopData.orderID] as WorkshopOrderListItem;
        orderListItem.ElementHideAnimationDone();
    }

    public void OnShowDone()
    {
        WorkshopHud hud = BuildingManager.Instance.currentHud as WorkshopHud;

        if (hud == null) return;

        WorkshopOrderListItem orderListItem = hud.orderList.itemList[workshopData.orderID] as WorkshopOrderListItem;
        orderListItem.ElementShowAnimationDone();
        // Relayouts after the show animation, since the row's size may have changed.
        this.Rect2D.RefreshLayout(false);
    }



    //Update the Item State
    //Change the icon and Background Image
    private void SetState(RequirementState state)
    {
        // The background stays as it was when no sprite is set for the state; the state itself is
        // still stored.
        RequirementStateData item = stateData.Find(x => x.state == state);

        if (item != null)
            backgroundImage.SetSprite(item.backgroundImage);

        // Done rows hide the cost; other rows show the product and the amount still needed.
        if (state == RequirementState.Done)
            cost.gameObject.SetActive(false);
        else
        {
            cost.gameObject.SetActive(true);
            cost.costIcon.SetSprite(workshopData.productRequired.product.uiSprite);
            cost.costValue.SetText("x" + workshopData.productRequired.amount.ToString());
        }


        currentState = state;
    }
}
