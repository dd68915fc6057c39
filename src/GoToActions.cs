/*
 * Runs a scripted sequence of camera and UI steps, such as focusing a building, tapping a
 * building, hero or visitor, or opening build menus and a minigame. ExecuteAction is a coroutine
 * state machine: while Idle it starts the current step through DoAction and marks itself Bussy. A
 * step ends either through a callback to SubActionDone (camera focus, visitor tap) or through
 * actionTimer, which the loop counts down each frame. SubActionDone advances currentAction and
 * returns to Idle. Every step helper reads the shared data list and currentAction, and player
 * input stays suspended until the last step ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoToActions
{
	private const float HUD_ANIMATION_TIME = 0.3f;

	private ActionStatus status;

	private List<ActionData> data;

	/// <summary>
	/// Index into data that every step helper reads; only SubActionDone advances it.
	/// </summary>
	private int currentAction;

	/// <summary>
	/// Seconds left before a timed step ends; -1 means the step ends through a callback instead.
	/// </summary>
	private float actionTimer;

	private Actor closestGuest;

	/// <summary>
	/// Set by SelectBuilding and read by a later OpenMinigame step, so the minigame step needs a
	/// building selected earlier in the same run.
	/// </summary>
	private BuildingInstance selectedBuilding;

	public IEnumerator ExecuteAction(List<ActionData> aData)
	{
		currentAction = 0;
		// The list is copied, so the caller's list can change without shifting the running
		// sequence.
		data = new List<ActionData>(aData);
		status = ActionStatus.Idle;
		// The 0.3 s wait runs before input is suspended.
		yield return new WaitForSeconds(0.3f);
		Gfx2DInputManager.Instance.Suspend(true);
		while (currentAction < data.Count)
		{
			if (status == ActionStatus.Bussy)
			{
				// At -1 nothing counts down, and only a callback to SubActionDone can end the
				// step.
				if (actionTimer != -1f)
				{
					if (actionTimer <= 0f)
					{
						SubActionDone();
					}
					else
					{
						actionTimer -= Time.deltaTime;
					}
				}
				yield return 0;
			}
			else if (status == ActionStatus.Idle)
			{
				// The timer is reset before DoAction so that callback-driven steps keep -1 while
				// timed steps overwrite it.
				actionTimer = -1f;
				status = ActionStatus.Bussy;
				// Bussy is set before DoAction because a failing step calls SubActionDone at once.
				// That resets status to Idle, and setting Bussy afterwards would overwrite it.
				DoAction();
				yield return 0;
			}
		}
		// Input is restored only after currentAction has passed every entry.
		Gfx2DInputManager.Instance.Suspend(false);
	}

	/// <summary>
	/// Copies targets from each dynamic entry in goToData onto the first MoveToBuildingDynamic
	/// entry of goToActionList. With several dynamic entries, the last one's targets win.
	/// </summary>
	public void PrepareDynamicGoTo( List<ActionData> goToActionList, List<ActionData> goToData )
	{
		for (int i = 0; i < goToData.Count; i++)
		{
			switch (goToData[i].actionType)
			{
			case GoToActionType.SelectBuildingDynamic:
			case GoToActionType.MoveToBuildingDynamic :
				ActionData actionData = goToActionList.Find(x => x.actionType == GoToActionType.MoveToBuildingDynamic);
				if (actionData != null)
				{
					actionData.targetBuildings = goToData[i].targetBuildings;
					actionData.targetBuilding = goToData[i].targetBuilding;
				}
				break;
			}
		}

	}

	/// <summary>
	/// Dry-runs the target lookups for each step, stopping at the first one that finds nothing;
	/// step types without a case pass. It overwrites data and currentAction, so it replaces the
	/// list of a sequence that is still running.
	/// </summary>
	public bool CanExecute(List<ActionData> aData)
	{
		bool result = true;
		data = new List<ActionData>(aData);
		for (int i = 0; i < data.Count; i++)
		{
			currentAction = i;
			switch (data[currentAction].actionType)
			{
			case GoToActionType.MoveToBuilding:
			case GoToActionType.SelectBuilding:
				// The lookup uses the same useClosest and targetBuildings rules as the real step.
				result = ((GetBuildingFromAsset() != null) ? true : false);
				break;
			case GoToActionType.SelectVisitor:
				result = ((QuestManager.Instance.specialGuestList.Count > 0) ? true : false);
				break;
			case GoToActionType.SelectHero:
				result = ((GetHero() != null) ? true : false);
				break;
			}
			if (!result)
			{
				return false;
			}
		}
		return true;
	}

	public static GoToActionType StringToGoToType(string goToType)
	{
		switch (goToType)
		{
		case "focus building":
			return GoToActionType.MoveToBuilding;
		case "select building":
			return GoToActionType.SelectBuilding;
		case "focus building dynamic":
			return GoToActionType.MoveToBuildingDynamic;
		case "select visitor":
			return GoToActionType.SelectVisitor;
		case "open build menu":
			return GoToActionType.OpenBuildMenu;
		case "open sub menu panel":
			return GoToActionType.OpenBuildSubPanel;
		case "open minigame":
			return GoToActionType.OpenMinigame;
		case "select hero":
			return GoToActionType.SelectHero;
		default:
			return GoToActionType.None;
		}
	}

	/// <summary>
	/// Dispatches the current step. MoveToBuildingDynamic shares the camera path, which prefers the
	/// targetBuilding filled in by PrepareDynamicGoTo.
	/// </summary>
	private void DoAction()
	{
		switch (data[currentAction].actionType)
		{
		case GoToActionType.MoveToBuilding:
		case GoToActionType.MoveToBuildingDynamic:
			CameraMoveToBuilding();
			break;
		case GoToActionType.SelectBuilding:
			SelectBuilding();
			break;
		case GoToActionType.OpenBuildMenu:
			OpenBuildMenu();
			break;
		case GoToActionType.OpenBuildSubPanel:
			OpenSubMenu();
			break;
		case GoToActionType.SelectVisitor:
			SelectVisitorWithQuest();
			break;
		case GoToActionType.OpenMinigame:
			OpenMinigameWindow();
			break;
		case GoToActionType.SelectHero:
			SelectHero();
			break;
		}
	}

	/// <summary>
	/// With useClosest, it returns the matching hero nearest the camera target point. Otherwise it
	/// returns the first hero in heroList whose asset is among heroTargets, or null when none
	/// match.
	/// </summary>
	private HeroActor GetHero()
	{
		HeroActor result = null;
		float num = float.PositiveInfinity;
		Vector3 cameraTargetPoint = BuildingManager.Instance.GetCameraTargetPoint();
		foreach (HeroActor hero in CharacterManager.Instance.heroList)
		{
			foreach (HeroAsset heroTarget in data[currentAction].heroTargets)
			{
				if (hero.heroAsset == heroTarget)
				{
					if (data[currentAction].useClosest)
					{
						float num2 = Vector3.Distance(hero.transform.position, cameraTargetPoint);
						if (num > num2)
						{
							result = hero;
							num = num2;
						}
					}
					else
					{
						return hero;
					}
				}
			}
		}
		return result;
	}

	private void SelectHero()
	{
		if (CharacterManager.Instance == null)
		{
			SubActionDone();
			return;
		}
		HeroActor hero = GetHero();
		if (hero == null)
		{
			SubActionDone();
			return;
		}
		hero.OnTap();
		// After the tap, the step ends on a fixed 0.3 s delay.
		actionTimer = 0.3f;
	}

	private void OpenBuildMenu()
	{
		if (MainGameObject.Instance == null)
		{
			SubActionDone();
			return;
		}
		MainGameObject.Instance.hudObject.Open();
		actionTimer = 0.3f;
	}

	private void OpenSubMenu()
	{
		// Only the first entry of targetBuildings is used.
		if ((LevelManager.Instance == null) || (data[currentAction].targetBuildings.Count == 0))
		{
			SubActionDone();
			return;
		}

		BuildingAsset buildingAsset = data[currentAction].targetBuildings[0];
		if (buildingAsset != null)
		{
			// Searches every build category for an entry with the same id and opens panel i with
			// that building preselected.
			int categoryCount = LevelManager.Instance.builderAsset.categoryList.Count;
			for (int i = 0; i < categoryCount; i++)
			{
				foreach (BuildingAsset item in LevelManager.Instance.builderAsset.categoryList[i].buildingList)
				{
					if (!string.IsNullOrEmpty(buildingAsset.id))
					{
						if (item.id.Equals(buildingAsset.id))
						{
							MainGameObject.Instance.hudObject.specificBuildingSelect = item;
							MainGameObject.Instance.hudObject.OpenSubPanel(i);
							actionTimer = 0.3f;
							return;
						}
					}
					else
					{
						// A target without an id ends the step at once.
						SubActionDone();
						return;
					}
				}
			}
			// When no category holds a matching id, the step ends without opening anything.
			SubActionDone();
		}
		else
		{
			SubActionDone();
			return;
		}
	}

	private void CameraMoveToBuilding()
	{
		if (BuildingManager.Instance == null)
		{
			SubActionDone();
			return;
		}
		BuildingInstance buildingInstance;
		// An explicit targetBuilding takes priority over the asset lookup.
		if (data[currentAction].targetBuilding != null)
		{
			buildingInstance = data[currentAction].targetBuilding;
		}
		else
		{
			buildingInstance = GetBuildingFromAsset();
		}
		if (buildingInstance == null)
		{
			SubActionDone();
			return;
		}
		// FocusOnBuilding is given SubActionDone as its callback, so the step ends when the camera
		// arrives.
		BuildingManager.Instance.FocusOnBuilding(buildingInstance, SubActionDone);
	}

	private void SelectBuilding()
	{
		selectedBuilding = null;
		if (BuildingManager.Instance == null)
		{
			SubActionDone();
			return;
		}
		BuildingInstance buildingFromAsset = GetBuildingFromAsset();
		if (buildingFromAsset == null)
		{
			SubActionDone();
			return;
		}
		BuildingComponent_ProdSimple component = buildingFromAsset.GetComponent<BuildingComponent_ProdSimple>();
		// A collectable production building gets an extra tap before the selection tap.
		if (component != null && component.CanCollect())
		{
			BuildingManager.Instance.TapOnBuilding(buildingFromAsset);
		}
        selectedBuilding = buildingFromAsset;
        BuildingManager.Instance.TapOnBuilding(buildingFromAsset);
		actionTimer = 0.3f;
	}

	private void SelectVisitorWithQuest()
	{
		if (QuestManager.Instance == null)
		{
			SubActionDone();
			return;
		}
		Vector3 cameraTargetPoint = BuildingManager.Instance.GetCameraTargetPoint();
		float num = float.PositiveInfinity;
		closestGuest = null;
		// With useClosest, the guest nearest the camera target point wins. Otherwise the first
		// guest in the list is taken.
		if (data[currentAction].useClosest)
		{
			foreach (TestActor specialGuest in QuestManager.Instance.specialGuestList)
			{
				float num2 = Vector3.Distance(specialGuest.transform.position, cameraTargetPoint);
				if (num > num2)
				{
					closestGuest = specialGuest;
					num = num2;
				}
			}
		}
		else if (QuestManager.Instance.specialGuestList.Count > 0)
		{
			closestGuest = QuestManager.Instance.specialGuestList[0];
		}
		if (closestGuest == null)
		{
			SubActionDone();
			return;
		}
		// The camera pans to the guest, then DoTapOnVisitor taps it and ends the step.
		BuildingManager.Instance.FocusOnPosition(closestGuest.transform.position, DoTapOnVisitor);
	}

	private void OpenMinigameWindow()
	{
		if (selectedBuilding == null)
		{
			SubActionDone();
			return;
		}
		BuildingMenu.Instance.Close();
		selectedBuilding.OnSpecificFunction(typeof(BuildingComponentAsset_MiniGame), -1);
		actionTimer = 0.3f;
	}

	private void DoTapOnVisitor()
	{
		closestGuest.OnTap();
		SubActionDone();
	}

	/// <summary>
	/// With useClosest, it gathers every instance whose asset is in targetBuildings and returns the
	/// one nearest the camera target. Otherwise it tries each target asset in order and returns the
	/// first instance found. For example, with targets [A, B] and no A placed, it returns B's
	/// instance. An empty target list gives null.
	/// </summary>
	private BuildingInstance GetBuildingFromAsset()
	{
		BuildingInstance result = null;
		if (data[currentAction].useClosest)
		{
			List<BuildingInstance> list = new List<BuildingInstance>();
			Vector3 cameraTargetPoint = BuildingManager.Instance.GetCameraTargetPoint();
			foreach (BuildingInstance building in BuildingManager.Instance.buildingList)
			{
				for (int i = 0; i < data[currentAction].targetBuildings.Count; i++)
				{
					if (building.buildingAsset == data[currentAction].targetBuildings[i])
					{
						list.Add(building);
					}
				}
			}
			float num = float.PositiveInfinity;
			foreach (BuildingInstance item in list)
			{
				float num2 = Vector3.Distance(cameraTargetPoint, item.transform.position);
				if (num > num2)
				{
					num = num2;
					result = item;
				}
			}
		}
		else
		{
			for (int i = 0; i < data[currentAction].targetBuildings.Count; i++)
			{
				result = BuildingManager.Instance.GetBuilding((BuildingInstance x) => x.buildingAsset == data[currentAction].targetBuildings[i]);
				if (result != null)
				{
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// This is the only place that advances the sequence, so every step must reach it either
	/// directly or through a callback.
	/// </summary>
	private void SubActionDone()
	{
		currentAction++;
		status = ActionStatus.Idle;
	}

	/// <summary>
	/// Serializable, so step lists can be authored in the inspector.
	/// </summary>
	[Serializable]
	public class ActionData
	{
		public GoToActionType actionType;

		public BuildingInstance targetBuilding;

		/// <summary>
		/// Applies to building, hero and visitor lookups alike.
		/// </summary>
		public bool useClosest;

		public List<BuildingAsset> targetBuildings = new List<BuildingAsset>();

		public List<HeroAsset> heroTargets = new List<HeroAsset>();
	}

	private enum ActionStatus
	{
		Bussy,
		Idle
	}

	public enum GoToActionType
	{
		None,
		MoveToBuilding,
		SelectBuilding,
		SelectVisitor,
		OpenBuildMenu,
		OpenBuildSubPanel,
		OpenMinigame,
		SelectHero,
		MoveToBuildingDynamic,
		SelectBuildingDynamic
	}
}
