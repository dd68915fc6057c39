/*
 * Holds the two state objects, available and locked, of one building-item form, and keeps only the
 * one matching formState active. SetWidgetState must be called before SetItemData,
 * GetNotificationIconRef or RefreshLayout, because those act on currentState, which SetWidgetState
 * assigns.
 */
using UnityEngine;

public enum BuildingWidgetBuildingItemStatesEnum
{
    AVAILABLE,
    LOCKED
}

public class BuildingWidgetBuildingItemForm : MonoBehaviour
{
    public BuildingWidgetBuildingItemState AvailableState;
    public BuildingWidgetBuildingItemState LockedState;

    public BuildingWidgetBuildingItemState currentState;

    /// <summary>
    /// Starts as LOCKED, but currentState stays unassigned until the first SetWidgetState call.
    /// </summary>
    public BuildingWidgetBuildingItemStatesEnum formState = BuildingWidgetBuildingItemStatesEnum.LOCKED;

    /// <summary>
    /// Records the state, points currentState at the matching object and activates only that
    /// object.
    /// </summary>
    public void SetWidgetState(BuildingWidgetBuildingItemStatesEnum newState)
    {
        formState = newState;
        switch(formState)
        {
            case BuildingWidgetBuildingItemStatesEnum.AVAILABLE:
                currentState = AvailableState;
                AvailableState.gameObject.SetActive(true);
                LockedState.gameObject.SetActive(false);
                break;
            case BuildingWidgetBuildingItemStatesEnum.LOCKED:
                currentState = LockedState;
                AvailableState.gameObject.SetActive(false);
                LockedState.gameObject.SetActive(true);
                break;
        }
    }

    public void SetItemData(BuildingWidgetBuildingItemStateData data)
    {
        currentState.SetItem(data);
    }

    
    internal Gfx2DMesh_Sprite GetNotificationIconRef()
    {
        return currentState.notificationIcon;
    }

    /// <summary>
    /// Only the available state shows the new-building marker. In the locked state the flag is
    /// ignored and the icon is left as it was.
    /// </summary>
    internal void SetNewBuilding(bool isNewBuilding)
    {
        
        switch(formState)
        {
            case BuildingWidgetBuildingItemStatesEnum.AVAILABLE:
                GetNotificationIconRef().gameObject.SetActive(isNewBuilding);                
                break;
            case BuildingWidgetBuildingItemStatesEnum.LOCKED:
                
                break;
        }
    }

    internal void RefreshLayout()
    {
        currentState.RefreshLayout();
    }
}
