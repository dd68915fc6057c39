/*
 * Storage upgrade popup. Open checks the workshop for an available order. If none is available, it
 * shows the locked message with the remaining time. Otherwise it activates itself, lists the
 * upgrade costs and fills upgradeString with the slot count.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorageUpgradeHud : Gfx2DComponent
{
  public Gfx2DListCtrl productList = null;
  public Gfx2DMesh_Text upgradeText = null;
  [Multiline]
  public string upgradeString;

  public void Open()
  {
    bool bLocked = true;
    int remainingTime = 0;
    // Without a workshop building the popup stays locked with a remaining time of 0.
    if (BuildingManager.Instance.workshopBuildingInstance != null)
      bLocked = !BuildingManager.Instance.workshopBuildingInstance.WorkshopComponent.AnyOrderAvailable(out remainingTime);
    if (bLocked)
    {
      MessageBox.MessageBoxData data = new MessageBox.MessageBoxData();
      data.messageParams.Add(remainingTime.ToString());
      WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.ActionLocked, data);
    }
    else
    {
      gameObject.SetActive(true);
      var upgradeCosts = BuildingManager.Instance.GetStorageUpgradeCost();
      productList.Clear();
      foreach (var cost in upgradeCosts)
      {
        productList.AddItem(new RequiredProductListItemData(cost));
      }
      Rect2D.RefreshLayout();
      // upgradeString is a format string whose {0} receives the number of upgrade slots.
      upgradeText.SetText(string.Format(upgradeString, BuildingManager.Instance.GetStorageUpgradeSlots()));
    }
  }

  public void Close()
  {
    WindowManager.Instance.messageBox.OnClose();
    gameObject.SetActive(false);
  }

  public void GoToWorkshop()
  {
    Close();
    WindowManager.Instance.CloseWindow();
    BuildingManager.Instance.FocusThenTapOnBuilding(BuildingManager.Instance.workshopBuildingInstance);
  }
}
