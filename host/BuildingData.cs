// The engine's part: the data of placing, building and keeping buildings: build costs and times, moving and selling,
// the storage's capacity, the building menu's buttons and states and the drone hangar.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public BuildingAsset hangar;
		public DroneActionBuild buildAction;

		public static BuildingComponentAsset_Build BuildOf(BuildingAsset b) { return b.GetSubAsset<BuildingComponentAsset_Build>(); }

		static T AddComponent<T>(BuildingAsset b, string id) where T : BuildingComponentAsset
		{
			T c = Asset<T>(b.id + "_" + id);
			c.buildingAsset = b;
			b.componentList.Add(c);
			return c;
		}

		internal static MenuButtonData ButtonOf(string itemId) { return new MenuButtonData { sprite = data.blankSprite, itemId = new MenuItemIdEnum { Value = itemId }, tutorialId = new TutorialItemIdEnum() }; }

		void MakeBuildingData()
		{
			AddValues(globalValues.menuItemIdEnumData, "accept", "reject", "rotate", "move", "speedup", SellItemId);

			// The farm takes a drone a minute to build and gives xp; it can be moved, and sold for half its cost.
			BuildingComponentAsset_Build farmBuild = BuildOf(farm);
			farmBuild.actionTime = 60;
			farmBuild.actionCost.mainCosts.Add(new ProductAmount(coins, 30));
			farmBuild.actionReward.Add(new ProductAmount(xp, 10));
			farmBuild.speedUpCurrency = gems;
			AddComponent<BuildingComponentAsset_Move>(farm, "move");
			AddComponent<BuildingComponentAsset_Sell>(farm, "sell").sellFraction = 0.5f;
			storage.GetSubAsset<BuildingComponentAsset_Storage>().perLevelCapacity = new List<int> { 50 };

			// The hangar: one drone from the start, which builds.
			buildAction = Asset<DroneActionBuild>("DroneActionBuild");
			buildAction.status = DroneActionStatusEnum.ready;
			buildAction.actionSprite = blankSprite;
			var drones = Asset<BuildingComponentAsset_Drone>("hangar_drone");
			drones.startSlots = 1;
			drones.actionList.Add(buildAction);
			drones.dronePrefab = Prefab("Drone").AddComponent<DroneLogic>();
			hangar = Building("hangar", 2, 2, drones);
			Prefabs.Hangar(hangar.model);
			buildingCategory.buildingList.Add(hangar);

			// The menu over a building: the buttons each kind of component adds.
			var menus = builderAsset.buildingMenuAsset.componentMenus;
			foreach (string[] menu in new[] { new[] { "BuildingComponentAsset_Move", "move" }, new[] { "BuildingComponentAsset_DroneClient", "speedup" },
				new[] { "BuildingComponentAsset_Sell", SellItemId } })
				menus.Add(new BuildingMenuAsset.BuildingMenuItemList { componentName = menu[0], buttonList = new List<MenuButtonData> { ButtonOf(menu[1]) } });
		}
	}

	public static partial class Prefabs
	{
		/// <summary>A building being placed or moved offers accept, reject and rotate (accept confirms); a finished one gets fireworks.</summary>
		static void BuildingStates(BuildingManager buildings)
		{
			buildings.confirmButtonId = new MenuItemIdEnum { Value = "accept" };
			buildings.fireworkPrefab = Prefab("Firework").AddComponent<Firework>();
			foreach (BuildingManager.BuildingStateData state in new[] { buildings.buildingStates.temporaryState, buildings.buildingStates.moveState })
			{
				state.useBuildingMenu = false;
				state.menuItems = new List<MenuButtonData> { GameData.ButtonOf("accept"), GameData.ButtonOf("reject"), GameData.ButtonOf("rotate") };
			}
		}

		/// <summary>The menu button's price along its bottom, the currency's icon beside the amount, shown by buttons that cost something (speeding up).</summary>
		static void PriceParts(global::BuildingMenu menu)
		{
			Transform button = menu.buttonPrefab.transform;
			menu.buttonPrefab.priceGroup = Part<Gfx2DRect>("Price", button, 0f, 0f, 1f, 0.35f).gameObject;
			menu.buttonPrefab.currency = Sprite(Part<Gfx2DRect>("Currency", menu.buttonPrefab.priceGroup.transform, 0f, 0f, 0.35f, 1f).gameObject);
			menu.buttonPrefab.price = Area(Text("Amount", menu.buttonPrefab.priceGroup.transform), 0.35f, 0f, 0.65f, 1f);
		}

		/// <summary>
		/// The HUD's part in building: the panel that takes input while a building is placed, the building list's category
		/// items and the item dragged out of it, and its animator, whose default state is the HUD's default state.
		/// </summary>
		static void BuildingHud(MainHud hud)
		{
			hud.gameObject.AddComponent<BuildingPanelInput>();
			GameObject item = Prefab("CategoryItem");
			item.AddComponent<Gfx2DRect>();
			item.AddComponent<TutorialItem>();
			var category = item.AddComponent<BuildingWidgetCategoryItem>();
			category.selectionMesh = Sprite(Rect<Gfx2DRect>("Selection", item.transform).gameObject);
			category.categoryIcon = Sprite(Rect<Gfx2DRect>("Icon", item.transform).gameObject);
			category.categoryStar = Sprite(Part<Gfx2DRect>("Star", item.transform, 0.8f, 0.6f, 0.2f, 0.4f).gameObject);
			category.selectedColor = Color.white; // the selected category's background shows, the others' not
			category.unselectedColor = new Color(1f, 1f, 1f, 0f);
			category.categoryName = Text("Name", item.transform);
			hud.headerList.templateItem = category;
			hud.contentList.dragItem = DragIcon(hud.transform); // the building's icon under the finger
			var state = ScriptableObject.CreateInstance<MainHudStateBehavior>();
			state.mainHudState.Value = typeof(MainHudState_Default).Name;
			var controller = new RuntimeAnimatorController();
			controller.AddState("Default", 0f, state);
			hud.gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;
		}

		/// <summary>
		/// The hangar's model: the drone platform inside, the point above the doors drones leave by and one point to wait
		/// at before docking; the doors open and close in half a second.
		/// </summary>
		public static void Hangar(BuildingModel model)
		{
			var helper = model.gameObject.AddComponent<DronesBuildingHelper>();
			helper.dronePlaceholder = Obj("Platform", model.transform).transform;
			helper.dronePlaceholder.localPosition = new Vector3(1f, 0f, 1f);
			helper.departurePoint = Obj("Departure", model.transform).transform;
			helper.departurePoint.localPosition = new Vector3(1f, 3f, 1f);
			var arrival = Obj("Arrival", model.transform).transform;
			arrival.localPosition = new Vector3(1f, 3f, 2f);
			helper.arrivalPoints = new List<DronesBuildingHelper.ArrivalPoint> { new DronesBuildingHelper.ArrivalPoint { point = arrival } };
			model.gameObject.AddComponent<HangarDoors>();
		}
	}

	/// <summary>
	/// Stands in for the hangar's door animation: its clip's end events call OnDoorsOpened and OnDoorsClosed half a second
	/// after the doors start to move.
	/// </summary>
	public class HangarDoors : MonoBehaviour
	{
		void Awake()
		{
			var helper = GetComponent<DronesBuildingHelper>();
			helper.openDoorsEvent.AddListener(() => StartCoroutine(Clips.After(0.5f, helper.OnDoorsOpened)));
			helper.closeDoorsEvent.AddListener(() => StartCoroutine(Clips.After(0.5f, helper.OnDoorsClosed)));
		}
	}
}
