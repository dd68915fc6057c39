/*
 * Shows a service building's completion cost in a HUD list and lets the player pay it from stock
 * or through a conversion of missing products. Refresh fills the list and calls HasNeededProducts.
 * That call recomputes the cached cost, missing products and alternate cost through
 * StorageManager, then toggles between the cost display and the checkmark. OnBuyAll reuses the
 * cached productAmounts, so a Refresh or CalculateAlternateCost must have run for the current
 * building first. Completion goes through OnCompleteRequirement, which runs the building's
 * completion action and then backs out of the HUD.
 */
using DorlaBex;
using DorlaBex.UI;
using System.Collections.Generic;
using UnityEngine;

public class ServiceHud : BuildingHud
{
    public BuildingComponent_Service CurrentBuildingData
    {
        get
        {
            return this.currentBuildingData;
        }
        set
        {
            this.currentBuildingData = value;
        }
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    public override void OnOpen()
    {
        this.Rect2D.RefreshLayout();
        base.OnOpen();
        this.SetActive(true);
        // The object is activated before Refresh, so the list and cost widgets are filled on an
        // active object.
        this.Refresh(true);
    }

    private void SetActive(bool bEnable)
    {
        base.gameObject.SetActive(bEnable);
    }

    public override void Close()
    {
        base.Close();
        // With the building cleared, a later Refresh skips all content and only redoes layout;
        // hiding the object is left to OnCloseAnimationComplete.
        this.CurrentBuildingData = null;
    }

    public void OnCloseAnimationComplete()
    {
        base.gameObject.SetActive(false);
    }

    public override void Refresh(bool bKeepSelection)
    {
        if (this.CurrentBuildingData != null)
        {
            this.SetTitleText(this.CurrentBuildingData.buildingInstance.buildingAsset.displayName);
            // The list is rebuilt from scratch on each refresh, with one item per completion cost
            // entry.
            this.requiredProductsList.Clear();
            List<ProductAmount> completionCost = this.CurrentBuildingData.GetCompletionCost();
            for (int i = 0; i < completionCost.Count; i++)
            {
                this.requiredProductsList.AddItem(new RequiredProductListItemData(completionCost[i]), true);
            }
            // This call also recomputes the cached costs and toggles allCost and the checkmark;
            // allCost gets the alternate cost only when something is missing.
            if (!this.HasNeededProducts())
            {
                this.allCost.Init(this.alternateCost, null);
            }
        }
        this.Rect2D.RefreshLayout();
    }

    private void SetTitleText(string displayName)
    {
        this.titleText.SetText(displayName);
    }

    public void CalculateAlternateCost()
    {
        if (this.CurrentBuildingData != null)
        {
            // With no building set, the previously cached values stay unchanged.
            this.productAmounts = this.CurrentBuildingData.GetCompletionCost();
            this.productDifferences = StorageManager.Instance.GetNeededProducts(this.productAmounts);
            this.alternateCost = StorageManager.Instance.GetAlternateCost(this.productAmounts);
        }
    }

    public void OnBuyAll()
    {
        // productAmounts is the cost cached by the last CalculateAlternateCost, and is an empty
        // list until then. When the test returns false, the full completion cost is deducted item
        // by item and completed here; otherwise completion is left to OnBuyAllYes, passed as the
        // callback.
        if (!StorageManager.Instance.TestConvertProducts(this.productAmounts, new MessageBox.OnBtnDelegate(this.OnBuyAllYes), NWPDDNA.TransactionEvent.BUY_MISSING_TO_START_BUILDING, true, true))
        {
            List<ProductAmount> completionCost = this.CurrentBuildingData.GetCompletionCost();
            for (int i = 0; i < completionCost.Count; i++)
            {
                StorageManager.Instance.DeductCost(completionCost[i]);
            }
            this.OnCompleteRequirement();
        }
    }

    /// <summary>
    /// Besides testing, this recomputes productAmounts, productDifferences and alternateCost, and
    /// shows allCost when products are missing, otherwise the checkmark.
    /// </summary>
    public bool HasNeededProducts()
    {
        this.CalculateAlternateCost();
        // True only when StorageManager reports no missing products, that is, an empty difference
        // list.
        bool result = this.productDifferences.Count <= 0;
        this.allCost.gameObject.SetActive(!result);
        this.confirmCheckmark.gameObject.SetActive(result);
        return result;
    }

    private void OnBuyAllYes()
    {
        this.OnCompleteRequirement();
        this.Refresh(false);
    }

    public void OnCompleteRequirement()
    {
        this.CurrentBuildingData.OnCompleteAction();
        this.Back();
    }

    public override void Back()
    {
        base.Back();
    }

    public void GoToWorkShop()
    {
        // Leaves this HUD before focusing and tapping the workshop building.
        this.Back();
        BuildingManager.Instance.FocusThenTapOnBuilding(BuildingManager.Instance.workshopBuildingInstance);
    }

    private BuildingComponent_Service currentBuildingData;

    public Gfx2DMesh_Text titleText;

    public Gfx2DListCtrl requiredProductsList;

    public Gfx2DButton ButtonBuyAll;

    public UICost allCost;

    public Gfx2DRect confirmCheckmark;

    private List<ProductAmount> productAmounts = new List<ProductAmount>();

    /// <summary>
    /// Because this starts empty, HasNeededProducts reports true while no building has ever been
    /// set.
    /// </summary>
    private List<ProductAmount> productDifferences = new List<ProductAmount>();

    private ProductAmount alternateCost;
}
