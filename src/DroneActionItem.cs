/*
 * A list row for one drone action slot. It looks up the drone building's action for this row's
 * index and compares the player's level with that action's park level. It then switches the
 * background, the icon tint and the lock label between locked and unlocked. SetItem and both
 * button handlers end in RefreshContent, so the row is redrawn after new data or a purchase.
 */
using UnityEngine;

public class DroneActionItem : Gfx2DListItem
{
	[Space]
	public Sprite actionBkgUnlocked;
	public Sprite actionBkgLocked;
	public Gfx2DMesh_Sprite actionBkg;

	[Space]
	public Gfx2DMesh_Sprite actionIcon;
	public Color iconColorUnlocked;
	public Color iconColorLocked;

	[Space]
	public Gfx2DMesh_Text txtItemLocked;

	public int updateFrames;

	public DroneActionItem()
	{

	}

	public override void SetItem(Gfx2DListItemData itemData)
	{
		base.SetItem(itemData);

		RefreshContent();
	}

	public override void RefreshContent()
	{
		BuildingComponent_Drone drone = BuildingManager.Instance.droneBuilding;
		DroneActionStatusEnum actionStatus = drone.GetDroneActionStatus(data.itemIndex);

		// The row index selects an entry in the helper's actions array, and that entry's idx picks
		// from the asset's action list, so row order follows the helper, not the asset list.
		DroneAction droneAction = drone.droneAsset.actionList[drone.droneComponentHelper.actions[data.itemIndex].idx];

		// The TutorialItem on this row is pointed at the action's tutorial asset only when the
		// action has a non-default tutorial id.
		if (droneAction.tutorialItemId.Value != DynamicEnum<TEnumTypeTutorialItemId>.DefaultValue)
		{
			TutorialItem item = GetComponent<TutorialItem>();
            item.tutorialAsset = droneAction.tutorialAsset;
            item.apartOfAsset = droneAction.tutorialAsset.id;
			item.itemId = droneAction.tutorialItemId;
		}

		// The action is locked while the player's level is strictly below the park level. For
		// example, level 4 against park level 5 shows the lock text "5", and level 5 unlocks it.
		bool isLocked = GameplayManager.Instance.player.CurrentLevel < droneAction.parkLevel;
		actionBkg.SetSprite(isLocked ? actionBkgLocked : actionBkgUnlocked);
		actionIcon.SetSprite(droneAction.actionSprite);
		actionIcon.SetColor(isLocked ? iconColorLocked : iconColorUnlocked);
		txtItemLocked.gameObject.SetActive(isLocked);

		if (isLocked)
			txtItemLocked.SetText(droneAction.parkLevel.ToString());

		Rect2D.RefreshLayout();
	}

	public void OnBuy()
	{
		BuildingComponent_Drone drone = BuildingManager.Instance.droneBuilding;
		drone.OnBuyAction(data.itemIndex);

		RefreshContent();
	}

	public void OnSpeedUp()
	{
		BuildingComponent_Drone drone = BuildingManager.Instance.droneBuilding;
		drone.OnSpeedUpAction(data.itemIndex);
		
		RefreshContent();
	}
}
