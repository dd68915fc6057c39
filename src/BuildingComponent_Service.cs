/*
 * Drives a service building that completes either at once or through a service HUD asking for the
 * asset's completion products. Taps open that HUD once the build action time has passed in the
 * building state at full progress, otherwise the regular menu. Taps then focus on the building and
 * play a still-building sound while the time has not elapsed. Finishing the build suspends the
 * building and completing the action unsuspends it; suspension starts or stops the model animation
 * depending on a Link component.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BuildingComponent_Service : BuildingComponent_Build {
	public BuildingComponentAsset_Service BuildingAsset_Service {
		get { return asset as BuildingComponentAsset_Service; }
	}

	public List<ProductAmount> GetCompletionCost() {
		return BuildingAsset_Service.completionCost;
	}

	public override bool ProcessTap() {
		// For example, a start of 1000 and action time 60 take the HUD path only from 1060 on, and
		// only with the building state and progress exactly 1.
		double localSec = TimeManager.UtcTime;
		BuildingManager.Instance.UnselectCurrentBuilding();
		bool requiresProducts = (localSec >= UtcStartTime + droneClientAsset.actionTime) 
		                        && buildingInstance.currentState == BuildingManager.Instance.buildingStates.buildingState.stateId.Value
		                        && buildingInstance.GetProgress().Equals(1f);
		if (requiresProducts) {
			OpenHud();
		} else {
			OpenBuildingMenu();
		}
		
		BuildingManager.Instance.SetFocusScale();
		BuildingManager.Instance.FocusOnBuilding(buildingInstance);
		// The sound check is separate from the HUD choice: with start 1000, action time 60 and
		// time 1030, the menu opens and the sound plays.
		if (UtcStartTime < 0.5 || localSec < UtcStartTime + droneClientAsset.actionTime) {
			AudioManager.Instance.OnEvent(BuildingAsset_Service.GetStillBuildingEventId());
		}
		return true;
	}

	/// <summary>
	/// Closes any open building menu, binds the service HUD to this building and makes it current.
	/// With no completion cost the action completes at once and the HUD is hidden and sent back;
	/// otherwise it is activated and opened.
	/// </summary>
	private void OpenHud() {
 			
			if (BuildingMenu.Instance.IsOpen) {
				BuildingMenu.Instance.Close();
			}

			ServiceHud serviceHud = BuildingManager.Instance.GetBuildingHud(buildingInstance.buildingAsset.baseBuildingAsset.hud) as ServiceHud;
			serviceHud.CurrentBuildingData = this;
			BuildingManager.Instance.SelectBuilding(buildingInstance);
			BuildingManager.Instance.SetCurrentHud(serviceHud);
			
			if (!RequiresProductsToComplete()) {
				OnCompleteAction();
				BuildingManager.Instance.currentHud.gameObject.SetActive(false);
				BuildingManager.Instance.currentHud.Back();
				return;
			}

			BuildingManager.Instance.currentHud.gameObject.SetActive(true);
			BuildingManager.Instance.currentHud.Open();
	}

	/// <summary>
	/// A null or empty cost list means completion needs no products.
	/// </summary>
	public bool RequiresProductsToComplete() {
		List<ProductAmount> productAmounts = GetCompletionCost();
		return productAmounts != null && productAmounts.Count > 0;
	}

	private void OpenBuildingMenu() {
		List<MenuButtonData> buttons = BuildingManager.Instance.GetMenuItems(BuildingManager.Instance.GetStateData(buildingInstance), buildingInstance);
		BuildingHud hud = BuildingManager.Instance.GetBuildingHud(buildingInstance);
		// With neither buttons nor a HUD there is nothing to show, so the menu is just closed.
		if (buttons.Count <= 0 && hud == null) {
			BuildingMenu.Instance.Close();
		}
		else {
			BuildingManager.Instance.HandleBuildingMenuClose(buttons);
			BuildingManager.Instance.SelectBuilding(buildingInstance);
			BuildingManager.Instance.HandleBuildingMenuOpen(buttons);
		}
	}

	public override void OnFinishBuilding() {
		buildingInstance.SetSuspended();
	}

	/// <summary>
	/// Without a Link component the animation starts; with one, it runs only while linked.
	/// </summary>
	public override void OnSuspend() {
		base.OnSuspend();
		BuildingComponent_Link link = GetComponent<BuildingComponent_Link>();
		if (link != null) {
			if (link.IsLinked()) {
				buildingInstance.model.startAnimationEvent.Invoke();
			}
			else {
				buildingInstance.model.stopAnimationEvent.Invoke();
			}
		}
		else {
			buildingInstance.model.startAnimationEvent.Invoke();
		}
	}

	public override void OnCompleteAction() {
		base.OnCompleteAction();
		buildingInstance.SetSuspended(false);
	}

	public override bool IsDroneClientActive() {
		return (buildingInstance.currentState == BuildingManager.Instance.buildingStates.buildingState.stateId.Value) && base.IsDroneClientActive();
	}

	/// <summary>
	/// Shows the has-materials sprite when no products are needed or storage covers them, and the
	/// missing sprite when GetNeededProducts returns any entry.
	/// </summary>
	public override void UpdateBuildingPlateSprite() {
		if (!RequiresProductsToComplete()) {
			SetActivitySprite(buildingInstance.model.BuildingPlate.buildingPlateAsset.serviceBuildingHasMaterialsSprite);
		}
		else {
			if (StorageManager.Instance.GetNeededProducts(GetCompletionCost()).Count > 0) {
				SetActivitySprite(buildingInstance.model.BuildingPlate.buildingPlateAsset.serviceBuildingMissingMaterialsSprite);
			}
			else {
				SetActivitySprite(buildingInstance.model.BuildingPlate.buildingPlateAsset.serviceBuildingHasMaterialsSprite);
			}
		}
	}

	public override void AfterLoad() {
		base.AfterLoad();
	}
}
