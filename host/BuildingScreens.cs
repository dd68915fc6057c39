// The engine's part for the buildings' own screens: the storage's sell popup, the drone hangar's
// drones window, a token machine whose start-up clip lets it produce, and a pavilion priced in gems (its build asks first);
// the rock and the ruin the starter park holds are placed by the original database.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public BuildingAsset tokenMachine, pavilion;
		public BuildingCategory foundCategory;
		public const string DronesWindowId = "drones";
		public DronesWindowContent dronesWindow;

		/// <summary>Called last (it adds to the windows, the menus and the data the other parts made).</summary>
		void MakeBuildingScreens()
		{
			// The token machine makes a token a minute, once its start-up clip has run.
			var tokenProd = Asset<BuildingComponentAsset_ProdSimple>("tokenmachine_prod");
			tokenProd.isTokenBuilding = true;
			tokenProd.mainProduct = new ProductAmount(tokens, 1);
			tokenProd.productionTime = 60;
			tokenProd.amountForIcon = 1;
			tokenMachine = Building("tokenmachine", 1, 1, InstantBuild("tokenmachine", 10, coins), tokenProd);
			Prefabs.TokenMachine(tokenMachine.model);
			// The pavilion is built at once for 3 gems.
			pavilion = Building("pavilion", 1, 1, InstantBuild("pavilion", 3, gems));
			buildingCategory.buildingList.AddRange(new[] { tokenMachine, pavilion });
			foundCategory = builderAsset.categoryList.Find(c => c.id == "found");
			// The hangar: a second drone is bought for 50 coins from level 0; a tap opens its drones window.
			AddValues(globalValues.windowIdEnumData, DronesWindowId);
			var drones = hangar.GetSubAsset<BuildingComponentAsset_Drone>();
			drones.expansionSlots.Add(new BuildingComponentAsset_Drone.DroneData { cost = new Cost { mainCosts = { new ProductAmount(coins, 50) } } });
			drones.dronesWindowId = new WindowIdEnum { Value = DronesWindowId };
			foreach (DroneAction action in drones.actionList) action.droneActionBusyText = "drones_busy";
			// What the drones bring back from a repair waits in the hangar, up to 30 xp, until the drones window collects it.
			var rewards = Asset<BuildingComponentAsset_CustomStorage>("hangar_storage");
			rewards.buildingAsset = hangar;
			rewards.specificStorageLimits.Add(new ProductAmount(xp, 30));
			hangar.componentList.Add(rewards);
			Localized("drones_generic", "Drones build, repair and clear for you.");
			Localized("drones_collect", "Your drones brought these.");
			Localized("drones_busy", "Working");
			Localized("drones_unlock_level", "Unlocks at level {0}");
			Localized("drones_unlock_previous", "Buy the drone before first");
			dronesWindow = Prefabs.DronesWindow();
			mainAppAsset.managersPrefab.GetComponent<WindowManager>().windowList.Add(new WindowManager.WindowData { windowId = new WindowIdEnum { Value = DronesWindowId }, prefab = dronesWindow });
			Prefabs.StorageSale(storageWindow, mainAppAsset.managersPrefab.GetComponent<StorageManager>(), coins);
		}
	}

	public static partial class Prefabs
	{

		/// <summary>
		/// The storage window: its rows on the left, the upgrade and close buttons below them; selecting a row shows the sell
		/// popup beside it (its amount, less and more, the price and the sell button). Goods sell at their base reward.
		/// </summary>
		internal static void StorageSale(StorageWindowContent content, StorageManager storage, ProductAsset coins)
		{
			storage.sellRewardMultiplier.Add(new ProductAmountF(coins, 1f));
			data.fruit.baseReward = new List<ProductAmount> { new ProductAmount(coins, 1) }; // the farm's fruit sells for a coin
			Area(content.productList, 0.05f, 0.25f, 0.4f, 0.65f);
			Area(content.upgradeButton.transform, 0.55f, 0.05f, 0.15f, 0.12f);
			Area(System.Array.Find(content.GetComponentsInChildren<Gfx2DButtonFast>(true), b => b.name == "Close"), 0.8f, 0.05f, 0.15f, 0.12f);
			Rows(content.productList, content.productList.templateItem, 8f); // the rows stack down the list, 64 high each
			PersistentCalls.Add(content.productList.gameObject, content.productList, "onSelectionChanged", content, "ShowSellPopup");
			SellPopup popup = Area(content.sellPopup, 0f, 0f, 0.3f, 0.3f);
			Transform t = popup.transform;
			popup.arrowLeft = Rect<Gfx2DRect>("ArrowLeft", t).gameObject;
			popup.arrowRight = Rect<Gfx2DRect>("ArrowRight", t).gameObject;
			popup.arrowUp = Rect<Gfx2DRect>("ArrowUp", t).gameObject;
			popup.arrowDown = Rect<Gfx2DRect>("ArrowDown", t).gameObject;
			popup.productIcon = Sprite(Rect<Gfx2DRect>("Icon", t).gameObject);
			popup.productName = Text("Name", t);
			popup.productAmount = Text("Amount", t);
			popup.cost = Text("Cost", t);
			popup.costIcon = Sprite(Rect<Gfx2DRect>("CostIcon", t).gameObject);
			Area(Button("Less", t, popup, "RemoveFromSelling"), 0f, 0f, 0.3f, 0.3f);
			Area(Button("More", t, popup, "AddToSelling"), 0.35f, 0f, 0.3f, 0.3f);
			Area(Button("Sell", t, popup, "SellProducts"), 0.7f, 0f, 0.3f, 0.3f);
		}

		/// <summary>A list whose item template is its own (inactive) child, so that the template's references into the window follow each copy.</summary>
		static Gfx2DListCtrlLite LiteList<T>(string name, Transform parent, out T template) where T : Gfx2DListItem
		{
			var list = Rect<Gfx2DListCtrlLite>(name, parent);
			template = Rect<T>(name + "Item", list.transform);
			list.templateItem = template;
			template.gameObject.SetActive(false);
			return list;
		}

		/// <summary>
		/// The drones window: a row of drone slots (each showing it at work with the button to its building, or idle, or its
		/// price and buy button, or what unlocks it, with the drone's 3D worker), the actions' row, and the popup with what
		/// the drones brought or a word about them.
		/// </summary>
		public static DronesWindowContent DronesWindow()
		{
			var content = (DronesWindowContent)Content<DronesWindowContent>("DronesWindow", "Drones");
			Transform t = content.transform;
			content.txtDroneWinGeneric = "drones_generic";
			content.txtDroneWinCollectItems = "drones_collect";
			content.dronesList = Area(LiteList("Drones", t, out DroneListItem drone), 0.05f, 0.45f, 0.9f, 0.45f);
			content.dronesList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			Transform d = drone.transform;
			drone.list = content.dronesList;
			drone.unlockLevelLocalized = "drones_unlock_level";
			drone.unlockPreviousDroneLocalized = "drones_unlock_previous";
			drone.idleLayer = Rect<Gfx2DRect>("Idle", d);
			drone.busyLayer = Rect<Gfx2DRect>("Busy", d);
			drone.txtBusy = Text("Text", drone.busyLayer.transform);
			drone.busyTimeText = Text("Time", drone.busyLayer.transform);
			// A busy drone's button shows its building; the window closes as the camera goes there.
			Area(Button("Show", drone.busyLayer.transform, drone, "OnShowBuilding"), 0.1f, 0.05f, 0.8f, 0.3f);
			PersistentCalls.Add(d.gameObject, drone, "onShowBuilding", content, "OnCloseWindow");
			drone.availableLayer = Rect<Gfx2DRect>("Buyable", d);
			drone.buyCost = Area(List<Gfx2DListCtrlLite>("Cost", drone.availableLayer.transform), 0.1f, 0.4f, 0.8f, 0.2f);
			drone.buyCost.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			drone.buyCost.templateItem = AmountRow(drone.buyCost.templateItem); // the drone's price
			Area(Button("Buy", drone.availableLayer.transform, drone, "OnBuy"), 0.1f, 0.05f, 0.8f, 0.3f);
			drone.lockedLayer = Rect<Gfx2DRect>("Locked", d);
			drone.unlockLevel = Text("Unlock", drone.lockedLayer.transform);
			drone.WorkerHolder = Rect<Gfx2DRect>("Worker", d);
			content.WorkerModelPrefab = Prefab("DroneWorker");
			var worker = content.WorkerModelPrefab.AddComponent<DroneWorkerHelper>();
			Transform w = worker.transform;
			worker.Idle_Gameobject = Obj("Idle", w);
			worker.Build_Gameobject = Obj("Build", w);
			worker.Maintenance_Gameobject = Obj("Maintenance", w);
			worker.DryLake_Gameobject = Obj("DryLake", w);
			worker.BreakRocks_Gameobject = Obj("BreakRocks", w);
			worker.CutTree_Gameobject = Obj("CutTree", w);
			worker.Upgrade_Gameobject = Obj("Upgrade", w);
			content.actionList = Area(LiteList("Actions", t, out DroneActionItem action), 0.05f, 0.25f, 0.9f, 0.15f);
			content.actionList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			action.actionBkg = Sprite(Rect<Gfx2DRect>("Background", action.transform).gameObject);
			action.actionIcon = Sprite(Rect<Gfx2DRect>("Icon", action.transform).gameObject);
			action.txtItemLocked = Text("Locked", action.transform);
			content.rewardsList = Area(List<Gfx2DListCtrlLite>("Rewards", t), 0.05f, 0.05f, 0.6f, 0.15f);
			content.rewardsList.templateItem = AmountRow(content.rewardsList.templateItem, true); // a product brought and its amount
			content.rewardsList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			content.popupWithCollect = Area(Rect<Gfx2DRect>("Collect", t), 0.05f, 0.05f, 0.6f, 0.15f);
			content.popupTextCollectItems = Text("Text", content.popupWithCollect.transform);
			content.popupWithoutCollect = Area(Rect<Gfx2DRect>("Generic", t), 0.05f, 0.05f, 0.6f, 0.15f);
			content.popupTextGeneric = Text("Text", content.popupWithoutCollect.transform);
			Area(Button("Collect", content.popupWithCollect.transform, content, "CollectMaintenanceRewards"), 0.7f, 0f, 0.3f, 1f);
			Area(Button("Close", t, content, "OnCloseWindow"), 0.8f, 0.05f, 0.15f, 0.12f);
			return content;
		}

		/// <summary>The token machine's model: its start-up clip, whose end event lets it produce.</summary>
		public static void TokenMachine(BuildingModel model)
		{
			model.gameObject.AddComponent<ActivateTokensProductionHelper>();
			var body = new RuntimeAnimatorController { name = "TokenMachine" };
			body.AddState("StartUp", 0.5f, ClipEnd("ActivateTokensProduction"));
			body.AddState("Idle");
			body.AddTransition("StartUp", null, "Idle");
			Child<Animator>("Body", model.transform).runtimeAnimatorController = body;
		}
	}
}
