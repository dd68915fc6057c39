/*
 * Drives building upkeep through the player's taps and menu buttons, then checks coins, gems, xp
 * and the building states. The Upkeep helpers all work on cell (5, 4): Place puts a building
 * there, Press taps it and presses a menu button, and AtCell looks up whatever stands there now.
 * That lookup matters because an upgrade or a cancelled upgrade swaps the building instance. Most
 * tests place a building, wait until the hangar's first drone has recorded its start time, and
 * only then speed up, cancel or restart. After that they wait in AfterDrone for the drone to fly
 * home.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>Keeping buildings: the hangar's drone upgrading, repairing and clearing them, through the building menu.</summary>
static class Upkeep
{
	public static GameData D { get { return GameSetup.data; } }
	/// <summary>
	/// Read anew on each access rather than cached, so after a Restart it returns the reloaded
	/// hangar's drone.
	/// </summary>
	public static DroneLogic Drone { get { return BuildingManager.Instance.droneBuilding.GetDrone(0); } }

	/// <summary>The building placed on cell (5, 4) next to the road.</summary>
	public static BuildingInstance Place(BuildingAsset asset) { return Prod.Place(asset, 5, 4); }

	/// <summary>Taps the building on cell (5, 4) and presses the menu button.</summary>
	public static void Press(string itemId)
	{
		Builder.Tap(5, 4);
		// The item id is the assert message, so a failed press names the button that was missing.
		Assert.True(Builder.Press(itemId), itemId);
	}

	/// <summary>Clicks the building on the map, waits while the camera moves onto it, then clicks its menu button.</summary>
	public static void Click(BuildingInstance building, string itemId)
	{
		Clicks.OnWorld(building.GetCenterPosition());
		// Thirty frames let the camera settle on the building before its menu buttons are looked
		// up on screen.
		ParkWorld.Frames(30);
		BuildingMenuButton button = BuildingMenu.Instance.GetComponentsInChildren<BuildingMenuButton>().FirstOrDefault(b => b.data.itemId.Value == itemId);
		// FirstOrDefault gives null when no button has that id; asserting here fails with the id
		// instead of a null reference on the next line.
		Assert.True(button != null, itemId);
		Clicks.On(button.Rect2D);
	}

	/// <summary>Clicks the hangar on the map: its drones window opens.</summary>
	public static DronesWindowContent OpenHangar()
	{
		Clicks.OnWorld(Prod.Building("hangar").GetCenterPosition());
		Ui.Clips();
		// IsType fails the test if the window shows other content, and returns the content typed
		// for the callers.
		return Assert.IsType<DronesWindowContent>(Ui.Window.GetContent());
	}

	/// <summary>
	/// Asks the building manager which building covers the cell's canvas point, so replaced
	/// instances are found too.
	/// </summary>
	public static BuildingInstance AtCell { get { return BuildingManager.Instance.GetBuildingAtCanvasPos(Builder.CellPoint(5, 4)); } }

	/// <summary>The building on cell (5, 4) once the drone is back in the hangar.</summary>
	public static BuildingInstance AfterDrone()
	{
		// Up to 400 frames for the drone to drop its target and deactivate. It returns AtCell, not
		// a kept reference, because the building there may have been replaced meanwhile.
		Assert.True(ParkWorld.RunUntil(() => Drone.targetBuilding == null && !Drone.gameObject.activeSelf, 400), "the drone has not come back");
		return AtCell;
	}
}

public class UpkeepTests
{
	static GameData D { get { return GameSetup.data; } }

	[Fact]
	public void UpgradingTheShedAsksFirstThenTheDroneBuildsTheBigShedInItsPlace()
	{
		using (new ParkWorld())
		{
			BuildingInstance shed = Upkeep.Place(D.shed);
			// Kept to show the big shed takes over the shed's name.
			string name = shed.name;
			Assert.Same(shed, Upkeep.AtCell);
			Assert.Equal(90, Builder.Coins);
			Upkeep.Press("upgrade");
			Assert.True(Builder.Showing(MessageBox.MessageActionType.ConfirmAction));
			// Nothing is charged while the confirmation waits: coins stay at 90 until Yes.
			Assert.Equal(90, Builder.Coins);
			Ui.Click(Ui.Shown, "Yes");

			BuildingInstance big = Prod.Building("bigshed");
			// Unity's == reports a destroyed object as null, which Assert.Null's reference check
			// would not, so the old shed is tested this way.
			Assert.True(shed == null);
			Assert.Equal(name, big.name);
			Assert.Same(big, Upkeep.AtCell);
			// 90 before, 70 after: the upgrade cost 20 coins.
			Assert.Equal(70, Builder.Coins);
			Assert.True(big.IsBuilding());
			Assert.Same(big, Upkeep.Drone.targetBuilding);
			// Waits until the drone has recorded a start time; speeding up before that would find
			// no running work.
			Assert.True(ParkWorld.RunUntil(() => big.GetComponent<BuildingComponent_Build>().UtcStartTime > 0.5, 300), "the drone has not started");

			Upkeep.Press("speedup");
			// One gem for the speed-up leaves 9.
			Assert.Equal(9, ParkWorld.Amount("gems"));
			big = Upkeep.AfterDrone();
			// The drone being home is not enough; this tap finishes the big shed and pays its 5
			// xp.
			Builder.Tap(5, 4);
			Assert.False(big.IsBuilding());
			Assert.Equal(5, ParkWorld.Amount("xp"));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	/// <summary>The shed upgraded and the drone sent to build the big shed.</summary>
	static BuildingInstance Upgraded()
	{
		Upkeep.Place(D.shed);
		Upkeep.Press("upgrade");
		Ui.Click(Ui.Shown, "Yes");
		return Prod.Building("bigshed");
	}

	[Fact]
	public void CancellingTheBigShedsWorkDowngradesItBackToAWorkingShedAndFreesTheDrone()
	{
		using (new ParkWorld())
		{
			BuildingInstance big = Upgraded();
			string name = big.name;
			Assert.True(ParkWorld.RunUntil(() => big.GetComponent<BuildingComponent_Build>().UtcStartTime > 0.5, 300), "the drone has not started");

			// Cancels through the event the drone queue listens to, not through a menu button.
			EventManager.TriggerEvent(EventManager.EventTypes.BUILDING_REMOVE_DRONE_QUEUE, big);
			BuildingInstance shed = Prod.Building("shed");
			Assert.True(big == null);
			Assert.Null(Prod.Building("bigshed"));
			Assert.Same(shed, Upkeep.AtCell);
			Assert.Equal(name, shed.name);
			Assert.False(shed.IsBuilding());
			// AfterDrone rereads the cell, so this also shows the shed is still the building there
			// once the drone is back.
			Assert.Same(shed, Upkeep.AfterDrone());
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void TheRideBreaksDownAfterItsTimeAndATapSendsTheDroneWhoseRepairXpWaitsInTheHangarUntilItsWindowCollectsIt()
	{
		using (var world = new ParkWorld())
		{
			Upkeep.Place(D.ride);
			// Two minutes of work pass while the game is closed (state, work start, repair start).
			var upkeep = Prod.Reopen(world, "ride", "maintenance", "0," + Prod.Ago(121) + ",0").GetComponent<BuildingComponent_Maintenance>();
			// One frame lets the reloaded timer notice the 121 seconds and set the ride to broken.
			ParkWorld.Frames(1);
			Assert.Equal(BuildingComponent_Maintenance.RepairState.BROKEN, upkeep.repairState);
			Assert.Equal("broken", upkeep.buildingInstance.currentState);

			Builder.Tap(5, 4);
			Assert.Equal(BuildingComponent_Maintenance.RepairState.REPAIRING, upkeep.repairState);
			Assert.Same(upkeep.buildingInstance, Upkeep.Drone.targetBuilding);
			// A ready time above 30 marks the repair as started, so the later fix speeds up
			// running work.
			Assert.True(ParkWorld.RunUntil(() => upkeep.GetReadyTime() > 30, 300), "the drone has not started");

			// Speeding up the running repair costs a gem.
			Upkeep.Press("fix");
			Assert.Equal(9, ParkWorld.Amount("gems"));
			Upkeep.AfterDrone();
			Assert.Equal(BuildingComponent_Maintenance.RepairState.WORKING, upkeep.repairState);
			Assert.Equal("normal", upkeep.buildingInstance.currentState);
			// The repair's xp is not credited yet; it waits in the hangar.
			Assert.Equal(0, ParkWorld.Amount("xp"));

			// The hangar's window shows what the drones brought, still there after a restart; Collect stores it once.
			DronesWindowContent window = Upkeep.OpenHangar();
			Assert.Equal("Your drones brought these.", window.popupTextCollectItems.text);
			Assert.Equal(new[] { "xp 3" }, Ui.Rows(window.rewardsList.itemList));
			world.Restart();
			// Reopening after the restart shows the hangar's rewards were saved.
			window = Upkeep.OpenHangar();
			Assert.True(window.popupWithCollect.gameObject.activeSelf);
			Assert.Equal(new[] { "xp 3" }, Ui.Rows(window.rewardsList.itemList));
			Ui.Click(window, "Collect");
			// A second Collect must not store the xp again: the total stays 3.
			Ui.Click(window, "Collect");
			Assert.Equal(3, ParkWorld.Amount("xp"));
			Assert.True(ParkWorld.RunUntil(() => !Ui.Window.gameObject.activeSelf, 300), "the window stays open once collected");
			window = Upkeep.OpenHangar();
			Assert.False(window.popupWithCollect.gameObject.activeSelf);
			Assert.Equal("Drones build, repair and clear for you.", window.popupTextGeneric.text);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void RepairingTheStarterParksRuinAsksFirstThenTheBuildDroneRebuildsItAsABigShedKeptAfterARestart()
	{
		using (var world = new ParkWorld())
		{
			BuildingInstance ruin = Prod.Building("ruin");
			Upkeep.Click(ruin, "repair");
			Assert.True(Builder.Showing(MessageBox.MessageActionType.ConfirmAction));
			Ui.Click(Ui.Shown, "Yes");

			BuildingInstance big = Prod.Building("bigshed");
			Assert.True(ruin == null);
			// 100 before, 80 after: the rebuild cost 20 coins.
			Assert.Equal(80, Builder.Coins);
			Assert.True(big.IsBuilding());
			Assert.Same(big, Upkeep.Drone.targetBuilding);
			// The drone works the rebuild as a build action, not as a repair.
			Assert.Same(D.buildAction, Upkeep.Drone.currentAction);
			world.Restart();
			// After the restart the ruin stays gone and the big shed is still under construction.
			Assert.Null(Prod.Building("ruin"));
			Assert.True(Prod.Building("bigshed").IsBuilding());
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void ClearingTheStarterParksRockPaysTheDroneWhoseCutThenAClickRemovesTheRockForXpForGood()
	{
		using (var world = new ParkWorld())
		{
			var rock = Prod.Building("rock").GetComponent<BuildingComponent_Debris>();
			Upkeep.Click(rock.buildingInstance, "clear");
			// 100 before, 95 after: clearing cost 5 coins.
			Assert.Equal(95, Builder.Coins);
			Assert.Same(rock.buildingInstance, Upkeep.Drone.targetBuilding);
			Assert.True(ParkWorld.RunUntil(() => rock.UtcStartTime > 0.5, 300), "the drone has not started");

			Upkeep.Click(rock.buildingInstance, "speedup");
			Assert.Equal(9, ParkWorld.Amount("gems"));
			Upkeep.AfterDrone();
			// Once the drone is back the rock waits for this click, which removes it and pays 2
			// xp.
			Clicks.OnWorld(rock.buildingInstance.GetCenterPosition());
			ParkWorld.Frames(1);
			Assert.True(rock == null);
			Assert.Equal(2, ParkWorld.Amount("xp"));
			world.Restart();
			Assert.Null(Prod.Building("rock"));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void TheWellBuiltByTheDroneOpensOnceItsPanelTakesTheFruitItNeeds()
	{
		using (new ParkWorld())
		{
			// The workshop gives the well's panel a target for its Workshop button.
			BuildingInstance workshop = ParkWorld.Place(D.workshop, 1, 0);
			BuildingInstance well = Upkeep.Place(D.well);
			// Placing the well cost 20 coins, from 100 down to 80.
			Assert.Equal(80, Builder.Coins);
			Assert.True(ParkWorld.RunUntil(() => well.GetComponent<BuildingComponent_Service>().UtcStartTime > 0.5, 300), "the drone has not started");
			// The speed-up button shows its price, a gem, inside it beside the gem's icon.
			Builder.Tap(5, 4);
			BuildingMenuButton speedUp = Ui.MenuButtons().Single(b => b.data.itemId.Value == "speedup");
			Assert.Equal("1", Ui.TextIn(speedUp.price, speedUp.Rect2D));
			Rect icon = speedUp.currency.Rect2D.GetScreenRect();
			Assert.True(Ui.Inside(icon, speedUp.Rect2D) && !icon.Overlaps(speedUp.price.Rect2D.GetScreenRect()), "the currency's icon is not beside the price");
			Assert.Equal("gems", speedUp.currency.GetSprite().name);
			Clicks.On(speedUp.Rect2D);
			Upkeep.AfterDrone();

			// The drone is done: a tap opens the well's panel; the fruit missing is bought for a gem on its row, and buy-all takes the 2 fruit.
			Prod.Storage.StoreProduct(D.fruit, 1);
			Builder.Tap(5, 4);
			var hud = BuildingManager.Instance.currentHud as ServiceHud;
			Assert.True(hud != null && hud.gameObject.activeSelf);
			Assert.True(well.IsBuilding());
			// A fruit is missing: buy-all shows its price, a gem, and no checkmark.
			Assert.Equal("1", Ui.TextIn(hud.allCost.costValue, hud.ButtonBuyAll.Rect2D));
			Assert.False(hud.confirmCheckmark.gameObject.activeSelf);
			var row = (RequiredProductListItem)hud.requiredProductsList.itemList[0];
			Assert.True(hud.requiredProductsList.Rect2D.GetScreenRect().Contains(row.buttonBuy.Rect2D.GetScreenRect().center), "the row is not in the list");
			Clicks.On(row.buttonBuy.Rect2D);
			Ui.Click(Ui.Shown, "Yes");
			// The row's buy adds the missing fruit and takes a gem: fruit 1 to 2, gems 9 to 8.
			Assert.Equal((2, 8), (ParkWorld.Amount("fruit"), ParkWorld.Amount("gems")));
			// Its workshop button closes it, and the camera goes to the workshop, which opens.
			Clicks.On(Ui.Button(hud, "Workshop").Rect2D);
			Assert.False(hud.gameObject.activeSelf);
			Assert.True(ParkWorld.RunUntil(() => BuildingManager.Instance.currentHud is WorkshopHud, 60), "the workshop does not open");
			Assert.Same(workshop, BuildingManager.Instance.m_selectedBuilding);
			// Tapping the ground and then the well again closes the workshop and reopens the
			// well's panel for buy-all.
			Builder.TapGround();
			Builder.Tap(5, 4);
			Clicks.On(hud.ButtonBuyAll.Rect2D);
			Assert.Equal(0, ParkWorld.Amount("fruit"));
			// Taking the 2 fruit is what ends the well's build; the drone being home did not.
			Assert.False(well.IsBuilding());
			Assert.False(well.GetComponent<BuildingComponent_Service>().IsSuspended);
			// A click on the park closes the panel, and its close clip's end hides it.
			Builder.TapGround();
			Assert.False(hud.gameObject.activeSelf);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void AnUpgradeThePlayerCannotPayForIsRefusedAndTheShedStays()
	{
		using (new ParkWorld())
		{
			BuildingInstance shed = Upkeep.Place(D.shed);
			// 19 coins is one short of the 20 an upgrade costs.
			StorageManager.Instance.SetAmountTo(ParkWorld.Product("coins"), 19);
			Upkeep.Press("upgrade");
			Assert.True(Builder.Showing(MessageBox.MessageActionType.InsufficientResources));
			Assert.Same(shed, Prod.Building("shed"));
			// No target means the drone was never sent.
			Assert.Null(Upkeep.Drone.targetBuilding);
			Assert.Equal(19, Builder.Coins);
		}
	}

	[Fact]
	public void AnUpgradeSavedWhileTheDroneWorksReloadsStillBuildingAndFinishesAfterItsTime()
	{
		using (var world = new ParkWorld())
		{
			BuildingInstance big = Upgraded();
			Assert.True(ParkWorld.RunUntil(() => big.GetComponent<BuildingComponent_Build>().UtcStartTime > 0.5, 300), "the drone has not started");
			// Restarting while the drone works checks that the build and its start time are saved.
			world.Restart();
			big = Prod.Building("bigshed");
			Assert.True(big.IsBuilding());
			// The start time survives the reload, so the build resumes rather than starting over.
			Assert.True(big.GetComponent<BuildingComponent_Build>().UtcStartTime > 0.5);
			Assert.Null(Prod.Building("shed"));

			// Its time made up for gems, the drone it resumed with is released and flies back; a tap finishes it.
			Upkeep.Press("speedup");
			// AfterDrone also proves the reloaded big shed is still the building on the cell.
			Assert.Same(big, Upkeep.AfterDrone());
			Builder.Tap(5, 4);
			Assert.False(big.IsBuilding());
			Assert.Equal(5, ParkWorld.Amount("xp"));
		}
	}

	[Fact]
	public void TheRideKeepsWorkingUntilItsBreakDownTimeHasPassed()
	{
		using (var world = new ParkWorld())
		{
			Upkeep.Place(D.ride);
			// 110 seconds ago is before the break-down time; 121 seconds in the other tests is
			// after it.
			var upkeep = Prod.Reopen(world, "ride", "maintenance", "0," + Prod.Ago(110) + ",0").GetComponent<BuildingComponent_Maintenance>();
			ParkWorld.Frames(2);
			Assert.Equal(BuildingComponent_Maintenance.RepairState.WORKING, upkeep.repairState);
			Assert.Equal("normal", upkeep.buildingInstance.currentState);
		}
	}

	[Fact]
	public void ABrokenRideRepairedForGemsBeforeTheDroneComesWorksAtOnceAndTheDroneGoesBack()
	{
		using (var world = new ParkWorld())
		{
			Upkeep.Place(D.ride);
			// The hangar holds 29 of its 30 xp already.
			Prod.Reopen(world, "hangar", "customStorage", "{\"productDatas\":[{\"productId\":\"xp\",\"amount\":29}]}");
			var upkeep = Prod.Reopen(world, "ride", "maintenance", "0," + Prod.Ago(121) + ",0").GetComponent<BuildingComponent_Maintenance>();
			ParkWorld.Frames(1);
			Builder.Tap(5, 4);
			Assert.Equal(BuildingComponent_Maintenance.RepairState.REPAIRING, upkeep.repairState);
			// Before the drone has come, the menu's button repairs for the 2 gems of the alternate cost.
			Upkeep.Press("fix");
			// Two gems, 10 down to 8, repair at once without waiting for the drone.
			Assert.Equal(8, ParkWorld.Amount("gems"));
			ParkWorld.Frames(1);
			Assert.Equal(BuildingComponent_Maintenance.RepairState.WORKING, upkeep.repairState);
			Upkeep.AfterDrone();
			// After the gem repair the hangar's rewards read 30 xp.
			Assert.Equal(new[] { "xp 30" }, Ui.Rows(Upkeep.OpenHangar().rewardsList.itemList));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void ClearingARockThePlayerCannotPayForIsRefusedWithoutSendingTheDrone()
	{
		using (new ParkWorld())
		{
			var rock = Prod.Building("rock").GetComponent<BuildingComponent_Debris>();
			// 4 coins is one short of the 5 a clearing costs.
			StorageManager.Instance.SetAmountTo(ParkWorld.Product("coins"), 4);
			Upkeep.Click(rock.buildingInstance, "clear");
			Assert.True(Builder.Showing(MessageBox.MessageActionType.InsufficientResources));
			Assert.Null(Upkeep.Drone.targetBuilding);
			Assert.Equal(4, Builder.Coins);
			// A start time of 0 shows the clearing never began.
			Assert.True(rock.UtcStartTime == 0);
		}
	}
}
