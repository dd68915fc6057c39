/*
 * Ties a takeaway counter to side quests. While not suspended, each update shows the order-ready
 * plate icon and the HUD takeaway star when any active side quest can be completed. A saved "1" or
 * "0" records whether the Move component is enabled. Loading and AfterLoad pass it to
 * SetDisabledModel, which swaps the model state, toggles Move and saves the building. Taps below
 * the procedural quest unlock level show a locked message.
 */
using System;

using UnityEngine;

public class BuildingComponent_Takeaway : BuildingComponent {
	BuildingComponent_Move buildingComponent_Move;
	Boolean isMovingEnabled;

	public override string GetComponentName() {
		return "componentTakeaway";
	}

	private BuildingPlate BuildingPlate {
		get { return buildingInstance.model.BuildingPlate; }
	}

	private BuildingComponentAsset_Takeaway takeawayAsset {
		get { return asset as BuildingComponentAsset_Takeaway; }
	}

	public override void OnUpdate() {
		base.OnUpdate();
		if (IsSuspended == false) {
			OnUpdateImpl();
		}
	}

	private void OnUpdateImpl() {
		int nActiveSideQuests = GetActiveSideQuestCount();

		// isMovingEnabled is not changed here, so with moving disabled and any active side quest
		// this call repeats on every update.
		if (isMovingEnabled == false && nActiveSideQuests > 0) {
			SetDisabledModel(true);
		}

		if (nActiveSideQuests > 0) {
			Boolean bQuestCompleted = CheckQuestToComplete(nActiveSideQuests);
			if (bQuestCompleted) {
				buildingInstance.model.BuildingPlate.ShowIcon(true);
				buildingInstance.model.SetIcon(BuildingPlate.buildingPlateAsset.takeawayOrderReadySprite);
				MainGameObject.Instance.hudObject.takeawayButtonStar.gameObject.SetActive(true);
			}
			else {
				buildingInstance.model.BuildingPlate.ShowIcon(false);
				MainGameObject.Instance.hudObject.takeawayButtonStar.gameObject.SetActive(false);				
			}
		}
		else {
			buildingInstance.model.BuildingPlate.ShowIcon(false);
			MainGameObject.Instance.hudObject.takeawayButtonStar.gameObject.SetActive(false);			
		}
	}

	/// <summary>
	/// Returns true at the first active side quest that CheckSideQuest reports complete; zero
	/// quests give false.
	/// </summary>
	private Boolean CheckQuestToComplete(Int32 nActiveSideQuests) {
		Boolean bQuestCompleted = false;
		for (Int32 iActiveSideQuest = 0; iActiveSideQuest < nActiveSideQuests; iActiveSideQuest++) {
			bQuestCompleted = QuestManager.Instance.CheckSideQuest(QuestManager.Instance.GetActiveSideQuest(iActiveSideQuest));
			if (bQuestCompleted == true) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// true restores the model's default state and enables Move; false applies the asset's disabled
	/// state and disables Move. It does nothing without a GameplayManager, and each call saves the
	/// building.
	/// </summary>
	private void SetDisabledModel(Boolean bValue) {
		if (GameplayManager.Instance == null) {
			return;
		}

		if (bValue == false) {
			buildingInstance.model.SetState(takeawayAsset.disabledState.m_value);
		}
		else {
			buildingInstance.model.SetState(buildingInstance.model.defaultState.m_value);
		}

		if (buildingComponent_Move == null) {
			buildingComponent_Move = GetComponent<BuildingComponent_Move>();
		}

		buildingComponent_Move.enabled = bValue;

		SaveBuilding();
	}

	public Int32 GetActiveSideQuestCount() {
		return QuestManager.Instance.GetActiveSideQuestCount();
	}


	/// <summary>
	/// Below the unlock level the tap is consumed with a message carrying that level. Otherwise it
	/// returns false, first setting the menu's exclusive mode when a Move component has been
	/// fetched.
	/// </summary>
	public override bool ProcessTap() {
		if (GameplayManager.Instance.player.CurrentLevel < QuestManager.Instance.questManagerAsset.proceduralQuestsData.unlockLevel) {
			MessageBox.MessageBoxData _data = new MessageBox.MessageBoxData();
			_data.messageParams.Add(QuestManager.Instance.questManagerAsset.proceduralQuestsData.unlockLevel.ToString());

			WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.ActionLocked, _data);

			return true;
		}
		
		if (buildingComponent_Move != null) {
			BuildingMenu.Instance.exclusiveMode = true;
		}

		return false;
	}

	/// <summary>
	/// Registers this as the manager's takeaway building and reapplies the stored flag; a building
	/// never loaded keeps false and gets the disabled state.
	/// </summary>
	public override void AfterLoad() {
		base.AfterLoad();
		BuildingManager.Instance.takeawayBuildingInstance = buildingInstance;
		SetDisabledModel(isMovingEnabled);
	}

	// A counter placed in this session is registered as a loaded one is.
	public override void OnAccept(TownMap townMap) {
		base.OnAccept(townMap);
		AfterLoad();
	}

	/// <summary>
	/// Fetches Move lazily; the result is an empty string when there is none.
	/// </summary>
	public override string SaveToString() {
		string _ret = string.Empty;
		if (buildingComponent_Move == null) {
			buildingComponent_Move = GetComponent<BuildingComponent_Move>();
		}

		if (buildingComponent_Move != null) {
			_ret = (buildingComponent_Move.enabled == true ? "1" : "0");
		}

		return _ret;
	}

	public override void LoadFromString(string strVal) {
		// Any positive number reads as enabled, such as "1"; "0" reads as disabled.
		isMovingEnabled = (int.Parse(strVal) > 0) ? true : false;
		SetDisabledModel(isMovingEnabled);
	}
}
