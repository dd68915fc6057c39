// The engine's part for keeping buildings: a shed a drone upgrades into a big shed (cancelling goes back), a ride that
// breaks down and a drone repairs, a ruin a drone rebuilds, a rock a drone clears and a well that opens once it is
// given fruit; the hangar's drone does the work.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public BuildingAsset shed, bigShed, ride, ruin, rock, well;
		public DroneActionUpgrade upgradeAction;
		public DroneActionMaintenance maintenanceAction;
		public DroneActionCut cutAction;

		static T Ready<T>(BuildingComponentAsset_Drone drones, Sprite sprite) where T : DroneAction
		{
			T action = Asset<T>(typeof(T).Name);
			action.status = DroneActionStatusEnum.ready;
			action.actionSprite = sprite;
			drones.actionList.Add(action);
			return action;
		}

		static BuildingComponentAsset_Upgrade UpgradeTo<T>(string id, DroneAction action, params BuildingAsset[] targets) where T : BuildingComponentAsset_Upgrade
		{
			var upgrade = Asset<T>(id);
			upgrade.droneAction = action;
			upgrade.upgradeList = new List<BuildingAsset>(targets);
			return upgrade;
		}

		/// <summary>Called after MakeBuildingData and MakeMainAssets (the building menu's prefab).</summary>
		void MakeUpkeepData()
		{
			AddValues(globalValues.menuItemIdEnumData, "upgrade", "repair", "fix", "clear");
			AddValues(globalValues.buildingStateEnumData, "broken");
			var drones = hangar.GetSubAsset<BuildingComponentAsset_Drone>();
			upgradeAction = Ready<DroneActionUpgrade>(drones, blankSprite);
			maintenanceAction = Ready<DroneActionMaintenance>(drones, blankSprite);
			cutAction = Ready<DroneActionCut>(drones, blankSprite);

			// The big shed takes a drone a minute and 20 coins, and gives 5 xp; cancelling it goes back to the shed.
			var bigBuild = Asset<BuildingComponentAsset_Build>("bigshed_build");
			bigBuild.actionTime = 60;
			bigBuild.actionCost.mainCosts.Add(new ProductAmount(coins, 20));
			bigBuild.actionReward.Add(new ProductAmount(xp, 5));
			bigBuild.speedUpCurrency = gems;
			bigShed = Building("bigshed", 1, 1, bigBuild, UpgradeTo<BuildingComponentAsset_Upgrade>("bigshed_upgrade", upgradeAction),
				Asset<BuildingComponentAsset_Downgrade>("bigshed_downgrade"));
			shed = Building("shed", 1, 1, InstantBuild("shed", 10, coins), UpgradeTo<BuildingComponentAsset_Upgrade>("shed_upgrade", upgradeAction, bigShed));
			bigShed.GetSubAsset<BuildingComponentAsset_Downgrade>().fromBuilding = shed;

			// A ruin is rebuilt into a big shed by the building drone.
			ruin = Building("ruin", 1, 1, UpgradeTo<BuildingComponentAsset_Repair>("ruin_repair", buildAction, bigShed));

			// The ride breaks down after two minutes of work; a drone repairs it in 30 s for 3 xp, or 2 gems repair it at once.
			var upkeep = Asset<BuildingComponentAsset_Maintenance>("ride_maintenance");
			upkeep.droneAction = maintenanceAction;
			upkeep.breakDownTime = 120;
			upkeep.maintenanceDuration = 30;
			upkeep.RewardProducts = new List<ProductAmountF> { new ProductAmountF(xp, 3f) };
			upkeep.AlternateCosts = new List<ProductAmountF> { new ProductAmountF(gems, 2f) };
			upkeep.speedUpCurrency = gems;
			upkeep.brokenState = new BuildingStateEnum { Value = "broken" };
			ride = Building("ride", 1, 1, InstantBuild("ride", 10, coins), upkeep);

			// A rock a drone cuts away in 30 s for 5 coins, giving 2 xp.
			var debris = Asset<BuildingComponentAsset_Debris>("rock_debris");
			debris.droneAction = cutAction;
			debris.actionTime = 30;
			debris.actionCost = new Cost { mainCosts = { new ProductAmount(coins, 5) } };
			debris.actionReward.Add(new ProductAmount(xp, 2));
			debris.speedUpCurrency = gems;
			rock = Building("rock", 1, 1, debris);

			// The well: a drone builds it in a minute for 10 coins; it opens once 2 fruit are brought (its panel takes them).
			var service = Asset<BuildingComponentAsset_Service>("well_service");
			service.actionTime = 60;
			service.actionCost.mainCosts.Add(new ProductAmount(coins, 10));
			service.speedUpCurrency = gems;
			service.completionCost.Add(new ProductAmount(fruit, 2));
			well = Building("well", 1, 1, service);
			well.hud = Prefabs.ServiceHud();

			// The player builds sheds, rides and wells; ruins and rocks are found on the map (a category the menu does not show).
			buildingCategory.buildingList.AddRange(new[] { shed, ride, well });
			builderAsset.categoryList.Add(Category("found", false, ruin, rock));
			// Each button calls its component's function.
			var menus = builderAsset.buildingMenuAsset.componentMenus;
			var buttons = mainAppAsset.buildingMenuPrefab.GetComponent<global::BuildingMenu>();
			// The button's timer, which the rock's clear button hides as it shows its price.
			buttons.buttonPrefab.timerGroup = Obj("Timer", buttons.buttonPrefab.transform);
			foreach (string[] menu in new[] { new[] { "BuildingComponentAsset_Upgrade", "upgrade" }, new[] { "BuildingComponentAsset_Repair", "repair" },
				new[] { "BuildingComponentAsset_Maintenance", "fix" }, new[] { "BuildingComponentAsset_Debris", "clear" } })
			{
				menus.Add(new BuildingMenuAsset.BuildingMenuItemList { componentName = menu[0], buttonList = new List<MenuButtonData> { ButtonOf(menu[1]) } });
				buttons.menuItems.Add(new global::BuildingMenu.MenuItem { itemId = new MenuItemIdEnum { Value = menu[1] }, specificFunctionParam = 0 });
			}
		}
	}

	public static partial class Prefabs
	{
		/// <summary>The service building's panel: its title, the products it needs, the buy-all button and its price, the checkmark
		/// and the go-to-workshop button.</summary>
		public static ServiceHud ServiceHud()
		{
			GameObject go = Prefab("ServiceHud");
			go.AddComponent<Gfx2DRect>();
			FitToScreen(go);
			var hud = go.AddComponent<global::ServiceHud>();
			PersistentCalls.Add(go, hud, "closeEvent", hud, "OnCloseAnimationComplete"); // the close clip's end event
			hud.titleText = Text("Title", go.transform);
			var list = hud.requiredProductsList = Area(Rect<Gfx2DListCtrl>("Required", go.transform), 0.3f, 0.4f, 0.4f, 0.2f);
			list.maskRect = Mask(list.transform);
			list.contentRect = Rect<Gfx2DRect>("Content", list.maskRect.transform);
			list.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>(); // the products side by side
			GameObject item = Prefab("RequiredItem");
			item.AddComponent<Gfx2DRect>();
			var required = item.AddComponent<RequiredProductListItem>();
			required.Icon = Sprite(Rect<Gfx2DRect>("Icon", item.transform).gameObject);
			required.Amount = Text("Amount", item.transform);
			required.buttonBuy = GameButton("Buy", item.transform, required, "OnBuy");
			required.buttonCost = GalagaCost("Cost", required.buttonBuy.transform);
			required.checkmark = Rect<Gfx2DRect>("Check", item.transform);
			list.templateItem = required;
			hud.ButtonBuyAll = Area(GameButton("BuyAll", go.transform, hud, "OnBuyAll"), 0.4f, 0.25f, 0.2f, 0.1f);
			hud.allCost = GalagaCost("Cost", hud.ButtonBuyAll.transform);
			hud.confirmCheckmark = Rect<Gfx2DRect>("Check", go.transform);
			Area(GameButton("Workshop", go.transform, hud, "GoToWorkShop"), 0.65f, 0.25f, 0.2f, 0.1f);
			return hud;
		}
	}
}
