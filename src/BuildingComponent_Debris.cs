/*
 * Drone-client component for debris. The menu offers either the generic drone-client action or a
 * debris-specific action, depending on the start time. Starting the debris action begins drone
 * action 0. When the work completes, the building is removed, the clear is recorded in statistics
 * and a removal sound plays. The custom menu button shows either the action price or a live
 * speed-up price.
 */
using System.Collections.Generic;

public class BuildingComponent_Debris : BuildingComponent_DroneClient
{
	public double startTime;

	public override string GetComponentName()
	{
		return "debris";
	}

	/// <summary>
	/// &amp;&amp; binds tighter than ||. Drone-client buttons appear when the action is not started
	/// (start under 0.5) and outOfOrderSpeedUp is on, or when it is started and not yet finished.
	/// For example, start 100 with actionTime 30 at time 120 gives 130 &gt; 120. Any other case
	/// with a non-negative start shows the debris buttons.
	/// </summary>
	public override void AddMenuButtons(BuildingMenuAsset menuAsset, List<MenuButtonData> menu)
	{
		if (UtcStartTime < 0.5f && GameplayManager.Instance.defaultValues.outOfOrderSpeedUp || UtcStartTime > 0.5f && UtcStartTime + droneClientAsset.actionTime > TimeManager.UtcTime)
		{
			AddMenuButtons(menuAsset, menu, typeof(BuildingComponentAsset_DroneClient));
		}
		else if (UtcStartTime >= 0)
		{
			AddMenuButtons(menuAsset, menu, typeof(BuildingComponentAsset_Debris)); //call it while we are "working"
		}
	}


	public override System.Type GetDefaultDroneActionType()
	{
		return typeof(DroneActionCut);
	}

	public override void SpecificFunction(int iParam, System.Type componentType)
	{
		if (componentType != typeof(BuildingComponentAsset_Debris))
		{
			base.SpecificFunction(iParam, componentType);
		}
		else
		{
			int droneActionIdx = 0; // always 0
			OnStartDroneAction(droneActionIdx);
			SaveBuilding();
		}
	}

	/// <summary>
	/// The base completion runs first, then the building is removed. The building's own removeSfxId
	/// is used unless it is missing or the default value; otherwise the shared debris sound plays.
	/// </summary>
	public override void OnCompleteAction()
	{
		base.OnCompleteAction();
		BuildingManager.Instance.RemoveBuilding(buildingInstance);
		Statistics.OnEventClearBuilding(buildingInstance.buildingAsset.baseBuildingAsset, null, null);
		if (asset.buildingAsset.SfxComponent != null && asset.buildingAsset.SfxComponent.removeSfxId.Value != DynamicEnum<TEnumTypeAudioEventId>.DefaultValue)
		{
			AudioManager.Instance.OnEvent(asset.buildingAsset.SfxComponent.removeSfxId.Value);
		}
		else
		{
			AudioManager.Instance.OnEvent(AudioManager.Instance.audioManagerAsset.sfxData.defaultSfx.debrisFinalizeId.Value);
		}
	}

	/// <summary>
	/// Polls for completion only while the drone client is active.
	/// </summary>
	override public void OnUpdate()
	{
		base.OnUpdate();
		if (!IsDroneClientActive())
			return;
		if (IsDroneClientDone())
		{
			OnDroneClientDone();
		}
	}

	/// <summary>
	/// With no speed-up cost, the button shows the first main cost of action 0 with the drone
	/// action icon and hides the timer. Otherwise it shows the speed-up price, with UpdateSpeedUp
	/// as its refresh callback, and enables this component.
	/// </summary>
	public override void SetupCustomMenuButton(BuildingMenuButton button, System.Type componentType)
	{
		ProductAmount instantCost = GetSpeedUpCost();
		if (instantCost == null)
		{
			Cost actionCost = droneClientAsset.GetActionCost(0);
			button.ChangeButtonPreset(BuildingMenuButton.PresetTypes.WithPrice, button.data);
			button.price.SetText(actionCost.mainCosts[0].amount.ToString());
			button.currency.SetSprite(actionCost.mainCosts[0].product.uiSprite);
			button.ChangeButtonIcon(GetDroneAction().buildingSprite, GetDroneAction().actionSpriteColor);
			button.timerGroup.SetActive(false);
			button.priceGroup.SetActive(true);
		}
		else
		{
			button.ChangeButtonPreset(BuildingMenuButton.PresetTypes.WithPrice, button.data, UpdateSpeedUp);
			button.ChangeButtonBackground(button.data.background);
			button.price.SetText(instantCost.amount.ToString());
			button.currency.SetSprite(instantCost.product.uiSprite);
			button.priceGroup.SetActive(true);
			enabled = true;
		}
	}

	/// <summary>
	/// Returns "FREE" both when there is no cost and when the amount is zero or less.
	/// </summary>
	public string UpdateSpeedUp()
	{
		ProductAmount cost = GetSpeedUpCost();
		if (cost != null)
		{
			if (cost.amount > 0)
			{
				return cost.amount.ToString();
			}
			else
			{
				return "FREE";
			}
		}
		else
		{
			return "FREE";
		}
	}
}
