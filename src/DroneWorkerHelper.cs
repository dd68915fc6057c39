/*
 * Drives a drone's visual state. SetStatus first deactivates every animation child, then does one
 * of two things. For a locked status it hides the drone's own GameObject. Otherwise it shows the
 * drone and activates at most one child: the idle one for available or idle, or the one matching
 * the concrete DroneAction subtype when busy. Because the children are cleared on each call,
 * repeated calls never leave two animations active.
 */
using UnityEngine;
using LitJson;

public class DroneWorkerHelper : MonoBehaviour
{

    public GameObject Idle_Gameobject;
    public GameObject Build_Gameobject;
    public GameObject Maintenance_Gameobject;

    public GameObject DryLake_Gameobject;
    public GameObject BreakRocks_Gameobject;
    public GameObject CutTree_Gameobject;
    public GameObject Upgrade_Gameobject;


    public void SetStatus(DroneStatusEnum status, DroneAction droneAction)
    {
        // Clearing all children first gives each status a blank start. A status not listed below
        // only clears them and leaves the drone's own active state as it was.
        HideChildren();
        switch (status)
        {
            case DroneStatusEnum.locked:
                Hide();
                break;
            case DroneStatusEnum.available:
                Show();
                ShowAnimationIdle();
                break;
            case DroneStatusEnum.busy:
                Show();
                ShowAnimation(droneAction);
                break;
            case DroneStatusEnum.idle:
                Show();
                ShowAnimationIdle();
                break;
            default:
                break;
        }
    }

    private void HideChildren()
    {
        Idle_Gameobject.SetActive(false);
        Build_Gameobject.SetActive(false);
        Maintenance_Gameobject.SetActive(false);
        DryLake_Gameobject.SetActive(false);
        BreakRocks_Gameobject.SetActive(false);
        CutTree_Gameobject.SetActive(false);
        Upgrade_Gameobject.SetActive(false);
    }
    private void ShowAnimationIdle()
    {
        Idle_Gameobject.SetActive(true);  
    }

    /// <summary>
    /// Matches by runtime type in this order. A busy drone whose action is none of these types, or
    /// is null, is shown with no animation child active.
    /// </summary>
    private void ShowAnimation(DroneAction droneAction)
    {
        if (droneAction is DroneActionBreak)
        {
            BreakRocks_Gameobject.SetActive(true); 
        }
        else
        if (droneAction is DroneActionCut)
        {
            CutTree_Gameobject.SetActive(true); 
        }
        else
        if (droneAction is DroneActionDry)
        {
            DryLake_Gameobject.SetActive(true);
        }
        else
        if (droneAction is DroneActionMaintenance)
        {
            Maintenance_Gameobject.SetActive(true);
        }
        else 
        if (droneAction is DroneActionBuild)
        {
            Build_Gameobject.SetActive(true);
        }
        else 
        if(droneAction is DroneActionUpgrade)
        {
            Upgrade_Gameobject.SetActive(true);
        }


    }

    public void Hide()
    {
        // Deactivating the drone's own GameObject also hides its children, whatever their own
        // active flags are.
        this.gameObject.SetActive(false);
    }
    public void Show()
    {
        this.gameObject.SetActive(true);
    }

}
