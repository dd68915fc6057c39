using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base of the parts a building is made of. BuildingInstance adds one per component asset, calls
/// OnCreate with it and then forwards its life events; every event does nothing here unless said.
/// </summary>
public class BuildingComponent : MonoBehaviour
{
    [HideInInspector]
    public BuildingComponentAsset asset;
    [HideInInspector]
    public BuildingInstance buildingInstance;

    private bool m_bSuspended = false;
    private bool m_bPlacing = false;

    /// <summary>
    /// Every assignment calls OnSuspend, even when the value does not change, so overrides that
    /// care compare with the value they saw last.
    /// </summary>
    public bool IsSuspended
    {
        get { return m_bSuspended; }
        set
        {
            m_bSuspended = value;
            OnSuspend();
        }
    }

    /// <summary>
    /// True while the building is a temporary one being placed on the map.
    /// </summary>
    public bool IsPlacing
    {
        get { return m_bPlacing; }
        set { m_bPlacing = value; }
    }

    public virtual void OnCreate(BuildingComponentAsset _asset)
    {
        asset = _asset;
        buildingInstance = GetComponent<BuildingInstance>();
    }

    /// <summary>
    /// Name the saved state is stored under; components with an empty name are not saved.
    /// </summary>
    public virtual string GetComponentName()
    {
        return string.Empty;
    }

    public virtual string SaveToString()
    {
        return string.Empty;
    }

    public virtual void LoadFromString(string strVal)
    {
    }

    public void SaveBuilding()
    {
        buildingInstance.Save();
    }

    /// <summary>
    /// Adds the default buttons of this component's asset type when the asset lists none of its
    /// own or asks for them too, then the asset's own buttons.
    /// </summary>
    public virtual void AddMenuButtons(BuildingMenuAsset menuAsset, List<MenuButtonData> menu)
    {
        AddMenuButtons(menuAsset, menu, asset.GetType());
    }

    /// <summary>
    /// Same as above, with the defaults looked up for componentAssetType instead of the asset's own
    /// type.
    /// </summary>
    public void AddMenuButtons(BuildingMenuAsset menuAsset, List<MenuButtonData> menu, Type componentAssetType)
    {
        if (asset.menuButtonList.Count == 0 || asset.includeDefaultMenuButtons)
        {
            menu.AddRange(menuAsset.GetMenuForComponent(componentAssetType));
        }
        menu.AddRange(asset.menuButtonList);
    }

    public virtual void SetupCustomMenuButton(BuildingMenuButton button, Type componentType)
    {
    }

    /// <summary>
    /// Runs the action of a menu button of this component; iParam is the button's parameter.
    /// </summary>
    public virtual void SpecificFunction(int iParam, Type componentType)
    {
    }

    /// <summary>
    /// Returns true when the tap was handled and BuildingManager should not open the building.
    /// </summary>
    public virtual bool ProcessTap()
    {
        return false;
    }

    public virtual void OnAccept(TownMap townMap)
    {
    }

    public virtual void OnLoad(BuildingInfo buildingInfo, TownMap townMap)
    {
    }

    public virtual void AfterLoad()
    {
    }

    public virtual void OnUpdate()
    {
    }

    public virtual void OnFinishBuilding()
    {
    }

    /// <summary>
    /// Called on the new building's component with the same component of the building it
    /// replaces, after the new building was accepted; components that carry state over copy it.
    /// </summary>
    public virtual void OnUpgrade(BuildingComponent otherComponent)
    {
    }

    public virtual void OnDowngrade(BuildingComponent otherComponent)
    {
    }

    public virtual void PostUpgrade()
    {
    }

    public virtual void OnChangePosition(TownMap townMap)
    {
    }

    public virtual void OnDrag()
    {
    }

    public virtual void OnSelected(bool bSelected)
    {
    }

    public virtual void OnOpenContextMenu()
    {
    }

    public virtual void OnMenuReject()
    {
    }

    public virtual void OnRemove()
    {
    }

    public virtual void AfterRemove()
    {
    }

    public virtual void OnDestroyed()
    {
    }

    public virtual void OnSuspend()
    {
    }

    /// <summary>
    /// Level shown for the building; 0 means this component has none.
    /// </summary>
    public virtual int GetLevel()
    {
        return 0;
    }

    /// <summary>
    /// Text added after the building name in its description.
    /// </summary>
    public virtual string GetText()
    {
        return string.Empty;
    }

    public virtual bool CanShowWindow(string windowId)
    {
        return true;
    }

    /// <summary>
    /// Flies one HUD item per product from the building to its target on the top bar, half a
    /// second apart, then calls onFinished. Products with no target on the top bar only wait.
    /// </summary>
    public IEnumerator DisplayHudItems(List<ProductAmount> products, UnityAction onFinished = null)
    {
        TopBar topBar = MainGameObject.Instance.topBar;
        Camera camera = MainGameObject.Instance.gameplayCamera;
        Vector3 screenPos = camera.WorldToScreenPoint(buildingInstance.transform.parent != null ?
            buildingInstance.transform.parent.TransformPoint(buildingInstance.GetCenterPosition()) : buildingInstance.GetCenterPosition());
        Vector2 startPos = Gfx2DInputManager.Instance.canvas.ScreenToCanvas(screenPos);

        for (int i = 0; i < products.Count; i++)
        {
            ProductAmount product = products[i];
            TopBar.TargetItem targetItem = topBar.rewardTargetList.Find(x => x.product.id == product.product.id);
            if (targetItem != null)
            {
                RewardHudItem hudItem = topBar.AcquireHudItem();
                hudItem.Set(product, startPos, targetItem.target.position, 0.5f);
            }
            yield return new WaitForSeconds(0.5f);
        }

        if (onFinished != null)
        {
            onFinished();
        }
    }
}
