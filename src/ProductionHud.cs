/*
 * HUD for a production building. It extends BuildingHud with the product list, the cook slots and
 * a product tooltip for the building WindowManager has selected. Refresh re-reads that building's
 * BuildingComponent_ProdAdvanced, refreshes both child widgets and wires the building's
 * cook-level-up event to onCookLevelUpEvent. OnDisable clears that wiring again. The navigation
 * methods cycle through production buildings through BuildingManager and disable the arrow buttons
 * while switching. Upgrade and supplies actions work on the current building.
 */
using UnityEngine;
using System;

public class ProductionHud : BuildingHud
{
    #region Public Properties

    //Supplies & Production
    public ProductionProductWidget productsList;
    public ProductionCookWidget cooksList;
    public ProductionProductItemTooltip productItemTooltip;

    public UnityEngine.Events.UnityEvent exitLeft;
    public UnityEngine.Events.UnityEvent exitRight;
    public UnityEngine.Events.UnityEvent onCookLevelUpEvent = new UnityEngine.Events.UnityEvent();

    public ModeEnum mode = ModeEnum.cook;
    #endregion Public Properties

    #region Private Properties
    /// <summary>
    /// Set only in Refresh. It is null before the first Refresh and whenever the current building
    /// has no such component.
    /// </summary>
    private BuildingComponent_ProdAdvanced currentBuildingData;
    private UnityEngine.Events.UnityEvent onCloseEvent = new UnityEngine.Events.UnityEvent();

    #endregion Private Properties

    #region Public Methods

    public BuildingComponent_ProdAdvanced BuildingData
    {
        get { return currentBuildingData; }
    }

    #endregion Public Methods

    void OnDisable()
    {
        if (BuildingData != null)
        {
            // Removes every listener on the building's event, not only this HUD's callback.
            BuildingData.onCookLevelUp.RemoveAllListeners();
        }
    }

    #region Specialized Methods

    public void ForceRefresh()
    {
        Refresh(false);
    }

    public override void OnOpen()
    {
        base.OnOpen();

        // The content layout is refreshed before the arrows are enabled or disabled for the
        // current number of production buildings.
        RefreshContent();
        UpdateNavigationArrows();
    }

    private void RefreshContent()
    {
        Rect2D.RefreshLayout();
    }

    public void UpdateNavigationArrows()
    {
        // With one or no production buildings there is nothing to cycle to, so both arrows are
        // disabled. The arrows are still hidden while the HUD opens, so inactive buttons count.
        if (BuildingManager.Instance.productionBuildingInstances.Count <= 1)
        {
            BuildingMenu.Instance.previousBuildingArrow.GetComponentInChildren<Gfx2DButtonFast>(true).SetInteractive(false, true);
            BuildingMenu.Instance.nextBuildingArrow.GetComponentInChildren<Gfx2DButtonFast>(true).SetInteractive(false, true);
        }
        else
        {
            BuildingMenu.Instance.previousBuildingArrow.GetComponentInChildren<Gfx2DButtonFast>(true).SetInteractive(true, true);
            BuildingMenu.Instance.nextBuildingArrow.GetComponentInChildren<Gfx2DButtonFast>(true).SetInteractive(true, true);
        }
    }

    public void NextProductionBuilding()
    {
        if (exitLeft != null)
        {
            exitLeft.Invoke();
        }
        // Without the true argument, GetComponentInChildren finds only active buttons, unlike in
        // UpdateNavigationArrows.
        BuildingMenu.Instance.previousBuildingArrow.GetComponentInChildren<Gfx2DButtonFast>().SetInteractive(false, true);
        BuildingMenu.Instance.nextBuildingArrow.GetComponentInChildren<Gfx2DButtonFast>().SetInteractive(false, true);
        // This method passes +1 and fires exitLeft. PreviousProductionBuilding passes -1 and fires
        // exitRight.
        BuildingManager.Instance.SetNewProductionBuildingSelected(1);
    }

    public void OutOfScreenRefresh()
    {
        Refresh(false);
        Rect2D.RefreshLayout();
    }

    public void PreviousProductionBuilding()
    {
        if (exitRight != null)
        {
            exitRight.Invoke();
        }
        BuildingMenu.Instance.previousBuildingArrow.GetComponentInChildren<Gfx2DButtonFast>().SetInteractive(false, true);
        BuildingMenu.Instance.nextBuildingArrow.GetComponentInChildren<Gfx2DButtonFast>().SetInteractive(false, true);
        BuildingManager.Instance.SetNewProductionBuildingSelected(-1);
    }

    public void OnTapSuppliesBtn()
    {
        // The building is recorded as the return target before the HUD is replaced and the
        // building deselected. Only then is OnTap called on the supplies building.
        WindowManager.returnBuilding = BuildingData.buildingInstance;
        Replace();
        BuildingManager.Instance.UnselectCurrentBuilding();
        MainGameObject.Instance.hudObject.ShowCurrenciesUI();
        SupplyManager.Instance.suppliesBuildingInstance.OnTap();
    }

    public void OnFinishCloseTransition()
    {
        gameObject.SetActive(false);
    }

    public override void Refresh(bool bKeepSelection)
    {
        // WindowManager.currentBuilding must be set before this runs. Its production component is
        // looked up again on every call.
        currentBuildingData = WindowManager.currentBuilding.GetComponent<BuildingComponent_ProdAdvanced>();
        productsList.Refresh();
        cooksList.RefreshContent();

        if (currentBuildingData != null)
        {
            // Clearing before adding keeps exactly one registration of the callback however often
            // Refresh runs. It also drops any other listeners on that event.
            currentBuildingData.onCookLevelUp.RemoveAllListeners();
            currentBuildingData.onCookLevelUp.AddListener(OnCookLevelUpCallback);
        }

        Rect2D.RefreshLayout();
    }

    public void OnUpgrade()
    {
        if (BuildingData == null)
            return;
        
        Cost actualCost = BuildingData.GetUpgradeCost();
        // If the cost is affordable, the HUD closes before the upgrade starts. Otherwise the HUD
        // stays open and a message box lists the main costs.
        if (StorageManager.Instance.CanAfford(actualCost))
        {
            Close();
            
            BuildingComponent_Upgrade upgradeCom = BuildingData.GetComponent<BuildingComponent_Upgrade>();
            BuildingComponentAsset_Upgrade upgradeComAsset = upgradeCom.asset as BuildingComponentAsset_Upgrade;
            
            // The upgrade always goes to the first entry of the upgrade list.
            BuildingAsset next = upgradeComAsset.upgradeList[0];
            upgradeCom.Upgrade(next);
        }
        else
        {
            WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(actualCost.mainCosts), null);
        }
    }

    private void OnCookLevelUpCallback()
    {
        onCookLevelUpEvent.Invoke();
    }

    #endregion Specialized Methods

    public enum ModeEnum
    {
        cook,
        vendor,
    }

    public void HideCurrenciesUI()
    {
        MainGameObject.Instance.hudObject.HideCurrenciesUI();
    }
}
