/*
 * A list row for one drone slot that shows exactly one of four layers: idle, busy with a
 * countdown, buyable with a cost list, or locked with an unlock hint. The layer is chosen from the
 * drone building's status for this row's index. Update polls that status every frame: a status
 * change triggers a full RefreshContent, while staying busy only refreshes the countdown. An
 * optional 3D worker model made by Create3dWorkerModel is given the status and current action on
 * every refresh. Buying also redraws the following row, whose lock hint can point at the previous
 * drone.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class DroneListItem : Gfx2DListItem
{
	public Gfx2DRect idleLayer;
	public Gfx2DRect busyLayer;
	public Gfx2DRect availableLayer;
	public Gfx2DRect lockedLayer;
		
	public List<Gfx2DMesh_Sprite> iconList;

	public Gfx2DMesh_Text busyTimeText;
    public Gfx2DMesh_Text unlockLevel;
    public Gfx2DMesh_Text txtBusy;

    [Space]
	public string unlockLevelLocalized;
    public string unlockPreviousDroneLocalized;

    [Space]
	public Gfx2DListCtrlLite buyCost;
	public Gfx2DListCtrlLite list;

	public UnityEvent onShowBuilding;

	private DroneWorkerHelper droneWorkerHelper;
	public Gfx2DRect WorkerHolder;

	/// <summary>
	/// Last status seen by Update. Update compares against it to decide between a full refresh and
	/// a countdown-only update.
	/// </summary>
	private DroneStatusEnum previousStatus;

	/// <summary>
	/// Last formatted duration. The text and layout are rewritten only when the formatted string
	/// differs, so two busy times that format alike cause no redraw.
	/// </summary>
	private string prevTimeString = string.Empty;

	public int updateFrames;

	/// <summary>
	/// Last busy time handled. UpdateBusyLayer does no work while GetBusyTime returns this same
	/// value.
	/// </summary>
	private int prevTimeValue;

	public DroneListItem()
	{
		

	}

	public override void SetItem(Gfx2DListItemData itemData)
	{
		base.SetItem(itemData);

		RefreshContent();
	}

	public override void RefreshContent()
	{
		base.RefreshContent();

		BuildingComponent_Drone drone = BuildingManager.Instance.droneBuilding;
		DroneStatusEnum droneStatus = drone.GetDroneStatus(data.itemIndex);

		// All four layers are hidden first so the switch can show exactly one. A status outside
		// the four cases leaves every layer hidden.
		idleLayer.gameObject.SetActive(false);
		busyLayer.gameObject.SetActive(false);
		availableLayer.gameObject.SetActive(false);
		lockedLayer.gameObject.SetActive(false);
        
		switch (droneStatus)
		{
			case DroneStatusEnum.available :
				idleLayer.gameObject.SetActive(true);
				break;

			case DroneStatusEnum.busy :
				busyLayer.gameObject.SetActive(true);

				UpdateBusyLayer();
				break;

			case DroneStatusEnum.buyable :
				availableLayer.gameObject.SetActive(true);

				// The cost list is rebuilt on each refresh. Each entry pairs the player's stored
				// amount of a product with the amount the drone costs.
				buyCost.Clear();
				Cost cost = drone.GetDroneCost();

				foreach (ProductAmount amount in cost.mainCosts)
				{
					buyCost.AddItem( new ProductAmountListItemData(amount.product, StorageManager.Instance.GetStoredAmount(amount.product), amount.amount), false);
				}

				break;

			case DroneStatusEnum.locked: 
				lockedLayer.gameObject.SetActive(true);
				// Below the unlock level, the level number is formatted into the localized text.
				// At or above it the slot is still locked, so the hint asks for the previous drone
				// instead.
				if (GameplayManager.Instance.player.CurrentLevel < drone.GetDroneUnlockLevel(data.itemIndex))
                {
                    unlockLevel.SetText(string.Format(
                        LocalizedTextsManager.Instance.GetLocalizedText(unlockLevelLocalized)
                        , drone.GetDroneUnlockLevel(data.itemIndex).ToString()));
                }
                else
				{
                    unlockLevel.SetText(
                        LocalizedTextsManager.Instance.GetLocalizedText(unlockPreviousDroneLocalized));
                }
				break;
		}

		// The worker model exists only after Create3dWorkerModel has run for this row.
		if (droneWorkerHelper != null)
		{
			droneWorkerHelper.SetStatus(droneStatus, drone.GetDrone(data.itemIndex).currentAction);
		}

		Rect2D.RefreshLayout();
	}

	public void Create3dWorkerModel(GameObject workerModelPrefab)
	{
		GameObject _worker = Hud3DManager.instance.Create3DObject(workerModelPrefab, WorkerHolder);
		droneWorkerHelper = _worker.GetComponent<DroneWorkerHelper>();
		// The model starts hidden until a refresh gives it a status.
		droneWorkerHelper.Hide();
	}

	public void UpdateBusyLayer()
	{
		BuildingComponent_Drone drone = BuildingManager.Instance.droneBuilding;

		int currentTime = drone.GetBusyTime(data.itemIndex);

		// This runs every frame while busy, so nothing is touched until the busy time changes.
		if (prevTimeValue != currentTime)
		{
			DroneAction droneAction = drone.GetDrone(data.itemIndex).currentAction;

			txtBusy.SetText(
				LocalizedTextsManager.Instance.GetLocalizedText(droneAction.droneActionBusyText));

			prevTimeValue = currentTime;
			string timeStr = Util.DurationToString(currentTime);
			if (prevTimeString.CompareTo(timeStr) != 0)
			{
				prevTimeString = timeStr;
				busyTimeText.SetText(Util.DurationToString(currentTime));
				Rect2D.RefreshLayout();
			}
		}
	}

	public void OnShowBuilding()
	{
		BuildingManager.Instance.droneBuilding.GoToBuilding(data.itemIndex);
		onShowBuilding.Invoke();
	}

	public void OnBuy()
    {
	    BuildingManager.Instance.droneBuilding.OnBuyDrone();
	    
	    DroneLogic.helper.UpdateBulbs();

		RefreshContent();

		// The last row has no successor, so it only redraws itself.
		if (data.itemIndex < (list.itemList.Count - 1))
		{
			list.itemList[data.itemIndex + 1].RefreshContent();
		}
	}

	void Update()
	{
		BuildingComponent_Drone drone = BuildingManager.Instance.droneBuilding;
		DroneStatusEnum droneStatus = drone.GetDroneStatus(data.itemIndex);

		// Work happens on any status change, or on every frame while busy so the countdown keeps
		// ticking.
		if (previousStatus != droneStatus || previousStatus == DroneStatusEnum.busy)
		{
			if (previousStatus != droneStatus)
				RefreshContent();
			else
				UpdateBusyLayer();

			previousStatus = droneStatus;
		}
	}
}
