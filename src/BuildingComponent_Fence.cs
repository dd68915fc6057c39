using System.Collections.Generic;

/// <summary>
/// A fence that stands broken until the player pays its repair cost, which finishes it.
/// </summary>
public class BuildingComponent_Fence : BuildingComponent
{
	BuildingComponentAsset_Fence fenceAsset { get { return asset as BuildingComponentAsset_Fence; } }

	private bool IsBroken()
	{
		return buildingInstance.currentState != BuildingManager.Instance.buildingStates.normalState.stateId.Value;
	}

	/// <summary>
	/// The fence's buttons show only while it is broken.
	/// </summary>
	public override void AddMenuButtons(BuildingMenuAsset menuAsset, List<MenuButtonData> menu)
	{
		if (IsBroken())
		{
			base.AddMenuButtons(menuAsset, menu);
		}
	}

	/// <summary>
	/// Asks to confirm the repair cost.
	/// </summary>
	public override void SpecificFunction(int iParam, System.Type componentType)
	{
		if (!IsBroken())
		{
			return;
		}
		Cost cost = fenceAsset.repairCost;
		if (StorageManager.Instance.CanAfford(cost))
		{
			WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.ConfirmAction, new MessageBox.MessageBoxData(cost.mainCosts), OnRepairConfirmation);
		}
		else
		{
			WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(cost.mainCosts));
		}
	}

	private void OnRepairConfirmation()
	{
		if (IsBroken() && StorageManager.Instance.DeductCost(fenceAsset.repairCost))
		{
			buildingInstance.OnFinishBuilding(true);
		}
	}
}
