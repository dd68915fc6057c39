/*
 * Runs a building upgrade as a drone action. Menu clicks start the drone action, and the validity
 * check leads through a confirm dialog to BuildingManager.UpgradeBuilding with the first upgrade
 * target. Loading, timing and drone arrival are passed on to the building's Build component, so
 * the upgrade runs on the build's timers and state. Downgrades refund the build cost and return to
 * the Downgrade asset's fromBuilding. While the building is working, OnUpdate shows an upgrade
 * icon on its plate if the upgrade is unlocked and affordable.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingComponent_Upgrade : BuildingComponent_DroneAction
{
	/// <summary>
	/// Filled lazily by GetBuildComponent. GetActionTime, GetReadyTime and SetDroneActionStartTime
	/// use it without a null check, so they need a Build component on the object.
	/// </summary>
	BuildingComponent_Build buildComponent;

	public BuildingComponentAsset_Upgrade upgradeAsset { get { return asset as BuildingComponentAsset_Upgrade; } }

	public override void LoadFromString(string strVal)
	{
		base.LoadFromString(strVal);
		// The same saved string is loaded by the base class and then by the Build component.
		GetBuildComponent();
		if (buildComponent != null) {
			// The build's state was saved under this name: it keeps it, so the drones it releases match.
			buildingInstance.fromComponentType = GetComponentName();
			buildComponent.LoadFromString(strVal);
		}
	}

	public override string GetComponentName()
	{
		// Passed to BuildingManager on upgrade and downgrade, and written to fromComponentType
		// when loading.
		return "upgrade";
	}

	public override void OnUpgrade(BuildingComponent otherComponent) {
	
	}

	/// <summary>
	/// Called when a building containing this component is being downgraded
	/// </summary>
	/// <param name="otherComponent">Other component.</param>
	public override void OnDowngrade(BuildingComponent otherComponent) {
		// Acts only when an old asset is recorded and the other component is a Build component.
		if (buildingInstance.oldBuildingAsset != null && otherComponent is BuildingComponent_Build) {
			var buildComp = otherComponent as BuildingComponent_Build;
			// The cost is taken for one past the current instance count. Example: with 2
			// instances, the refund is the cost for instance 3.
			List<ProductAmount> costs = buildComp.droneClientAsset.GetActionCost(buildingInstance.GetInstanceCount() + 1).mainCosts;
			EventManager.TriggerEvent(EventManager.EventTypes.REFUND, costs);

			// The HUD display of the refunded amounts runs as a coroutine on this component.
			StartCoroutine(DisplayHudItems(costs));
		}
	}

	/// <summary>
	/// Function accepting of the drone action on the building
	/// </summary>
	public void Upgrade(BuildingAsset _upgradeAsset) {
		// Upgrade building
		BuildingManager.Instance.UpgradeBuilding(buildingInstance, _upgradeAsset, GetDroneAction(), GetComponentName());
	}

	public void Downgrade(BuildingAsset _upgradeAsset) {
		BuildingManager.Instance.DowngradeBuilding(buildingInstance, _upgradeAsset, GetDroneAction(), GetComponentName());
	}

	public void OnDowngradeConfirmation() {
		// Exact type match; with no Downgrade asset on the building nothing happens.
		var upgradeComponentAsset = asset.buildingAsset.componentList.Find(x => x.GetType() == typeof(BuildingComponentAsset_Downgrade)) as BuildingComponentAsset_Downgrade;
		if (upgradeComponentAsset != null) {
			Downgrade(upgradeComponentAsset.fromBuilding);
		}
	}

	public void OnUpgradeConfirmation() {
		// Only the first upgrade target is used; an empty list does nothing.
		if (upgradeAsset.upgradeList.Count > 0) {
			Upgrade(upgradeAsset.upgradeList[0]);
		}
	}

	/// <summary>
	/// Main function called on click
	/// </summary>
	public override void SpecificFunction(int iParam, System.Type componentType)
	{
		BuildingMenu.Instance.Close();
		// Always starts drone action 0; iParam and componentType are not used.
		int i = 0;
		OnStartDroneAction(i);
	}

	public override System.Type GetDefaultDroneActionType()
	{
		return typeof(DroneActionUpgrade);
	}

	/// <summary>
	/// Push this component's buttons in the menu
	/// </summary>
	public override void AddMenuButtons(BuildingMenuAsset menuAsset, List<MenuButtonData> menu)
	{
		BuildingComponentAsset_Upgrade _upgradeAsset = asset as BuildingComponentAsset_Upgrade;
		if (_upgradeAsset == null || _upgradeAsset.upgradeList.Count == 0)
		{
			return;
		}

		base.AddMenuButtons(menuAsset, menu);
	}
	public override void OnDroneActionValid(DroneAction droneAction, int iInstance)
	{
		// A suspended building shows the reachable-by-visitors message and goes no further.
		if (IsSuspended) {
			WindowManager.Instance.messageBox.ShowMessageByAction(
				MessageBox.MessageActionType.Default, new MessageBox.MessageBoxData()
			{
					message = LocalizedTextsManager.Instance.GetLocalizedText (WindowManager.Instance.messageBoxSettings.reachableByVisitorsString)
				}		
			);
			return;
		}

		BuildingComponentAsset_Upgrade _upgradeAsset = asset as BuildingComponentAsset_Upgrade;
		if (_upgradeAsset == null || _upgradeAsset.upgradeList.Count == 0)
		{
			return;
		}

		BuildingAsset upAsset = _upgradeAsset.upgradeList[0];
		Cost cost = upAsset.BuildComponent.GetActionCost(iInstance);
		// Checks run in order: requirements, then affordability. Failing requirements with a
		// negative next level shows no message at all.
		bool hasAllRequirements = BuildingManager.Instance.CheckRequirements(upAsset);
		if (!hasAllRequirements)
		{
			int minLevelRequired = upAsset.BuildComponent.GetNextLevel(GameplayManager.Instance.player.CurrentLevel);
			if (minLevelRequired >= 0)
			{
				MessageBox.MessageBoxData messageBoxData = new MessageBox.MessageBoxData();
				messageBoxData.messageParams.Add (minLevelRequired.ToString());

				WindowManager.Instance.messageBox.ShowMessageByAction(
					MessageBox.MessageActionType.ActionLocked, messageBoxData
				);
			}

		}
		else if (StorageManager.Instance.CanAfford(cost))
		{
			MessageBox.MessageBoxData messageBoxData = new MessageBox.MessageBoxData(cost.mainCosts);
			messageBoxData.title = droneAction.alternateName;
			// Confirming calls OnUpgradeConfirmation, which upgrades to upgradeList[0].
			WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.ConfirmAction, messageBoxData, OnUpgradeConfirmation);
		}
		else
		{
			WindowManager.Instance.messageBox.ShowMessageByAction(
				MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(cost.mainCosts)
			);
		}
	}

	public override bool CanShowWindow(string windowId)
	{
		// Only the upgrade window is gated; every other window id is allowed.
		if (windowId == BuildingManager.Instance.upgradeWindowID.m_value)
		{
			BuildingComponentAsset_Upgrade _upgradeAsset = asset as BuildingComponentAsset_Upgrade;
			if (_upgradeAsset == null || _upgradeAsset.upgradeList.Count == 0)
			{
				return false;
			}
			int levelRequired = GetNextLevelUpgrade();
			// A positive next level means locked: the message is shown and false returned. Zero or
			// below allows the window.
			if (levelRequired > 0)
			{
				MessageBox.MessageBoxData messageBoxData = new MessageBox.MessageBoxData();
				messageBoxData.messageParams.Add (levelRequired.ToString());

				WindowManager.Instance.messageBox.ShowMessageByAction(
					MessageBox.MessageActionType.ActionLocked, messageBoxData
				);
			}
			return levelRequired <= 0;
		}
		return true;
	}

	private int GetNextLevelUpgrade()
	{
		BuildingAsset upAsset = upgradeAsset.upgradeList[0];
		int minLevelRequired = upAsset.BuildComponent.GetNextLevel(GameplayManager.Instance.player.CurrentLevel);
		return minLevelRequired;
	}

	public override int GetDroneActionDuration()
	{
		// Duration comes from the Build component when present, else from the base drone action.
		BuildingComponent_Build buildComponent = gameObject.GetComponent<BuildingComponent_Build>();
		if (buildComponent != null)
		{
			return buildComponent.GetDroneActionDuration();
		}
		return base.GetDroneActionDuration();
	}

	public override void OnDroneArrival(DroneLogic _drone)
	{
		base.OnDroneArrival(_drone);
		GetBuildComponent();
		if (buildComponent != null)
		{
			buildComponent.OnDroneArrival(_drone);
		}
	}

	public override void SetupCustomMenuButton(BuildingMenuButton button, System.Type componentType)
	{
		BuildingComponentAsset_Upgrade _upgradeAsset = asset as BuildingComponentAsset_Upgrade;
		if (_upgradeAsset == null || _upgradeAsset.upgradeList.Count == 0)
		{
			return;
		}
		DroneAction droneAction = GetDroneAction();
		int minLevelRequired = -1;
		int levelRequired = BuildingManager.Instance.droneBuilding.GetDroneActionLevelRequirement(droneAction);
		BuildingAsset upAsset = _upgradeAsset.upgradeList[0];
		int minUpAssetLevel = upAsset.BuildComponent.GetNextLevel(GameplayManager.Instance.player.CurrentLevel);
		// Starting from -1, the maximum is the upgrade's next level unless that is below -1.
		// Example: next level 7 gives the Locked preset labelled "7" at player level 5, and the
		// Simple preset at level 7.
		minLevelRequired = Mathf.Max(minUpAssetLevel, minLevelRequired);
		if (minLevelRequired > GameplayManager.Instance.player.CurrentLevel)
		{
			button.ChangeButtonPreset(BuildingMenuButton.PresetTypes.Locked, button.data);
			button.text.SetText(minLevelRequired.ToString());
		}
		else
		{
			button.ChangeButtonPreset(BuildingMenuButton.PresetTypes.Simple, button.data);
		}
	}

	public override void OnCancelAction()
	{
		base.OnCancelAction();
		// Cancelling also runs the downgrade path when the building has a Downgrade asset.
		OnDowngradeConfirmation();
	}

	#region BuildingPlate
	private void SetUpgradeSprite()
	{
		if (upgradeAsset.upgradeList.Count > 0)
		{
			int minLevelRequired = GetNextLevelUpgrade();
			// The icon is set only when the upgrade is unlocked (next level 0 or below) and its
			// action cost is affordable.
			if (minLevelRequired <= 0 && StorageManager.Instance.CanAfford(upgradeAsset.upgradeList[0].BuildComponent.actionCost.mainCosts))
			{
				Sprite upgradeBkgSprite = GetBuildingPlateSprite();
				if (upgradeBkgSprite != null)
				{
					SetBuildingPlateSprite(upgradeBkgSprite);
				}
			}
		}
	}
	
	public virtual Sprite GetBuildingPlateSprite() {
		BuildingPlateAsset plateAsset = buildingInstance.model.BuildingPlate.buildingPlateAsset;
		if (plateAsset && plateAsset.upgradeBkgSprite)
		{
			return plateAsset.upgradeBkgSprite;
		}
		return null;
	}

	public virtual void SetBuildingPlateSprite(Sprite upgradeBkgSprite) {		
		buildingInstance.model.ShowIcon(true);
		buildingInstance.model.BuildingPlate.SetIcon(upgradeBkgSprite, null);
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		// Skipped for the selected building and for suspended ones.
		if (buildingInstance.IsWorking && buildingInstance != BuildingManager.Instance.m_selectedBuilding && !IsSuspended)
		{
			SetUpgradeSprite();
		}
	}

	#endregion

	public override int GetActionTime()
	{
		GetBuildComponent();
		return buildComponent.GetActionTime();
	}

	private void GetBuildComponent()
	{
		if (buildComponent == null)
		{
			buildComponent = gameObject.GetComponent<BuildingComponent_Build>();
		}
	}

	public override double GetReadyTime()
	{
		GetBuildComponent();
		return buildComponent.GetReadyTime();
	}

	///Manualy set the start timestamp
	public override void SetDroneActionStartTime(double ts)
	{
		GetBuildComponent();
		buildComponent.SetDroneActionStartTime(ts);
	}
}
