using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's steps in building: a building dragged out of the build panel's list, clicks on the building menu's
/// buttons, on the map and on the message box's answers.
/// </summary>
static class Builder
{
	public static MainHud Hud { get { return MainGameObject.Instance.hudObject; } }
	public static BuildingManager Buildings { get { return BuildingManager.Instance; } }
	public static TownMap Map { get { return LevelManager.Instance.townMap; } }
	public static int Coins { get { return ParkWorld.Amount("coins"); } }

	/// <summary>The canvas point over the middle of map cell (row, column).</summary>
	public static Vector2 CellPoint(int row, int column)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(Map.LocalToWorld(new Vector2(column - 4 + 0.5f, row - 4 + 0.5f)));
		return Hud.Rect2D.canvas.ScreenToCanvas(screen);
	}

	/// <summary>Drags the building out of the building list and drops it on the cell; the building being placed, if any.</summary>
	public static BuildingInstance Drop(BuildingAsset asset, int row, int column)
	{
		if (!Hud.currentState.IsOpen()) global::Hud.Press("Build");
		global::Hud.Category(Host.GameSetup.data.builderAsset.categoryList.First(c => c.buildingList.Contains(asset)).id);
		global::Hud.DragOut(asset.id, ScreenPoint(row, column));
		return Buildings.m_tempBuilding;
	}

	/// <summary>The screen point over the middle of map cell (row, column).</summary>
	public static Vector2 ScreenPoint(int row, int column) { return Hud.Rect2D.canvas.CanvasToScreen(CellPoint(row, column)); }

	/// <summary>
	/// The player drags the building being placed from one cell to another, in small steps: it keeps its offset to where the
	/// drag began (one step on), so the pressed cell lands on the other.
	/// </summary>
	public static void Move(int row, int column, int toRow, int toColumn) { Clicks.Drag(ScreenPoint(row, column), ScreenPoint(toRow, toColumn), 40); }

	/// <summary>Drags the building being placed or moved by its corner cell, so that its corner is on the cell.</summary>
	public static void DragTo(int row, int column)
	{
		Vector3 corner = (Buildings.m_tempBuilding ?? Buildings.m_selectedBuilding).transform.localPosition;
		ParkWorld.Frames(30); // the camera's move onto the building
		Move((int)corner.z + 4, (int)corner.x + 4, row, column);
	}

	/// <summary>A click on the building on the cell, once the camera has settled (on a road a long press: a tap passes roads by); that building.</summary>
	public static BuildingInstance Tap(int row, int column)
	{
		BuildingInstance building = Buildings.GetBuildingAtCanvasPos(CellPoint(row, column));
		if (!building.IsRoad()) Ui.Tap(building);
		else
		{
			ParkWorld.Frames(30);
			Clicks.Hold(Camera.main.WorldToScreenPoint(building.GetCenterPosition()), 0.5f);
			Clicks.Release();
		}
		return building;
	}

	/// <summary>A click on the empty ground of cell (row 0, column 6).</summary>
	public static void TapGround()
	{
		ParkWorld.Frames(30);
		Clicks.At(Hud.Rect2D.canvas.CanvasToScreen(CellPoint(0, 6)));
	}

	/// <summary>A click on the shown building menu button of the item; false when there is none.</summary>
	public static bool Press(string itemId)
	{
		var button = BuildingMenu.Instance.GetComponentsInChildren<BuildingMenuButton>(true)
			.FirstOrDefault(b => b.gameObject.activeSelf && b.data != null && b.data.itemId.Value == itemId);
		if (button == null) return false;
		Clicks.On(button.Rect2D);
		return true;
	}

	/// <summary>The message box shows the preset of this kind of message.</summary>
	public static bool Showing(MessageBox.MessageActionType type)
	{
		MessageBox.BtnData preset = WindowManager.Instance.messageBoxSettings.GetPresetData(type);
		return WindowManager.Instance.messageBox.gameObject.activeSelf && preset.instance != null && preset.instance.gameObject.activeSelf;
	}
}

public class BuildingTests
{
	const int FarmCost = 30;

	[Fact]
	public void DroppingAFarmNextToTheRoadAndAcceptingPaysItsCostAndStartsItsConstruction()
	{
		using (new ParkWorld())
		{
			BuildingInstance farm = Builder.Drop(GameSetup.data.farm, 5, 1);
			Assert.NotNull(farm);
			Assert.Equal(100, Builder.Coins);
			Assert.True(Builder.Press("accept"));

			Assert.Equal(100 - FarmCost, Builder.Coins);
			Assert.True(Builder.Buildings.m_tempBuilding == null);
			Assert.Contains(farm, Builder.Buildings.buildingList);
			Assert.Equal(new Vector3(-3, 0, 1), farm.transform.localPosition);
			Assert.True(farm.IsBuilding());
			Assert.Same(farm, BuildingInstance.GetBuildingAtCoord(6, 2).GetComponent<BuildingInstance>());
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void CancellingAFarmUnderConstructionRefundsItsCost()
	{
		using (new ParkWorld())
		{
			BuildingInstance farm = Builder.Drop(GameSetup.data.farm, 5, 1);
			Assert.True(Builder.Press("accept"));
			Assert.Equal(100 - FarmCost, Builder.Coins);

			EventManager.TriggerEvent(EventManager.EventTypes.BUILDING_REMOVE_DRONE_QUEUE, farm);
			Assert.Equal(100, Builder.Coins);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void AFarmAwayFromTheRoadsOrOnAnotherBuildingCannotBeAcceptedUntilDraggedToAFreeCellByTheRoad()
	{
		using (new ParkWorld())
		{
			BuildingInstance farm = Builder.Drop(GameSetup.data.farm, 6, 5);
			Assert.True(Builder.Press("accept"));
			Assert.Same(farm, Builder.Buildings.m_tempBuilding);
			Builder.DragTo(3, 4);
			Assert.True(Builder.Press("accept"));
			Assert.Same(farm, Builder.Buildings.m_tempBuilding);
			Assert.Equal(100, Builder.Coins);

			Builder.DragTo(5, 1);
			Assert.True(Builder.Press("accept"));
			Assert.True(Builder.Buildings.m_tempBuilding == null);
			Assert.Equal(new Vector3(-3, 0, 1), farm.transform.localPosition);
		}
	}

	[Fact]
	public void RejectingTheBuildingBeingPlacedRemovesItWithoutCharging()
	{
		using (new ParkWorld())
		{
			int count = Builder.Buildings.buildingList.Count;
			BuildingInstance farm = Builder.Drop(GameSetup.data.farm, 5, 1);
			Assert.True(Builder.Press("reject"));
			Assert.True(Builder.Buildings.m_tempBuilding == null);
			Assert.Equal(count, Builder.Buildings.buildingList.Count);
			Assert.True(farm == null);
			Assert.Equal(100, Builder.Coins);
		}
	}

	[Fact]
	public void ABuildingThePlayerCannotPayForIsRefusedWithTheInsufficientResourcesMessage()
	{
		using (new ParkWorld())
		{
			StorageManager.Instance.SetAmountTo(ParkWorld.Product("coins"), FarmCost - 1);
			Assert.Null(Builder.Drop(GameSetup.data.farm, 5, 1));
			Assert.True(Builder.Showing(MessageBox.MessageActionType.InsufficientResources));
			Assert.Equal(FarmCost - 1, Builder.Coins);
		}
	}

	[Fact]
	public void TheHangarsDroneFliesToTheFarmWorksUntilSpedUpThenReturnsAndATapFinishesTheFarm()
	{
		using (new ParkWorld())
		{
			DroneLogic drone = Builder.Buildings.droneBuilding.GetDrone(0);
			BuildingInstance farm = Builder.Drop(GameSetup.data.farm, 5, 1);
			Builder.Press("accept");
			Assert.Same(farm, drone.targetBuilding);
			var build = farm.GetComponent<BuildingComponent_Build>();
			ParkWorld.Frames(200);
			Assert.True(build.UtcStartTime > 0.5, "the drone has not started the work");
			Assert.Same(farm, drone.targetBuilding);

			// With the view moved off the farm, the hangar's drones window: the busy drone's button closes it, and the camera goes to the farm.
			Clicks.Drag(new Vector2(1000, 600), new Vector2(800, 600));
			Clicks.OnWorld(Prod.Building("hangar").GetCenterPosition());
			Ui.Clips();
			var row = (DroneListItem)((DronesWindowContent)Ui.Window.GetContent()).dronesList.itemList[0];
			Assert.True(row.busyLayer.gameObject.activeSelf);
			Clicks.On(Ui.Button(row.busyLayer, "Show").Rect2D);
			Ui.Clips();
			Assert.False(WindowManager.Instance.HasWindowOpened());
			Assert.True(Vector2.Distance(Camera.main.WorldToScreenPoint(farm.GetCenterPosition()), new Vector2(Screen.width, Screen.height) * 0.5f) < 20f, "the camera is not on the farm");

			// Speeding up from the farm's menu costs a gem a minute.
			Assert.Same(farm, Builder.Tap(6, 2));
			Assert.True(Builder.Press("speedup"));
			Assert.Equal(9, ParkWorld.Amount("gems"));
			ParkWorld.Frames(200);
			Assert.Null(drone.targetBuilding);
			Assert.False(drone.gameObject.activeSelf, "the drone has not docked");
			Assert.True(farm.IsBuilding());

			Builder.Tap(6, 2);
			Assert.False(farm.IsBuilding());
			Assert.Equal(10, ParkWorld.Amount("xp"));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void MovingTheFarmPutsItOnTheNewCellsAndRejectingAMoveBringsItBack()
	{
		using (new ParkWorld())
		{
			BuildingInstance farm = Builder.Tap(3, 4);
			Assert.Equal("farm", farm.buildingAsset.id);
			Assert.True(Builder.Press("move"));
			// While it is moved the HUD's buttons open nothing: a window would take no clicks until the move ends.
			Hud.Press("Storage");
			Assert.False(WindowManager.Instance.HasWindowOpened());
			Builder.DragTo(5, 4);
			Assert.True(Builder.Press("accept"));
			Assert.Equal(new Vector3(0, 0, 1), farm.transform.localPosition);
			Assert.Null(BuildingInstance.GetBuildingAtCoord(4, 5));
			Assert.Same(farm.gameObject, BuildingInstance.GetBuildingAtCoord(6, 5).gameObject);

			Builder.Tap(5, 4);
			Assert.True(Builder.Press("move"));
			Builder.DragTo(0, 6);
			Assert.True(Builder.Press("reject"));
			Assert.Equal(new Vector3(0, 0, 1), farm.transform.localPosition);
			Assert.Same(farm.gameObject, BuildingInstance.GetBuildingAtCoord(6, 5).gameObject);
		}
	}

	[Fact]
	public void SellingTheFarmAsksFirstThenRefundsHalfItsCostAndClearsItsCells()
	{
		using (new ParkWorld())
		{
			BuildingInstance farm = Builder.Tap(3, 4);
			Assert.True(Builder.Press("sell"));
			Assert.True(Builder.Showing(MessageBox.MessageActionType.ConfirmSell));
			Assert.Contains(farm, Builder.Buildings.buildingList);

			Ui.Click(Ui.Shown, "Yes");
			Assert.Equal(100 + FarmCost / 2, Builder.Coins);
			Assert.DoesNotContain(farm, Builder.Buildings.buildingList);
			Assert.Null(BuildingInstance.GetBuildingAtCoord(4, 5));
		}
	}

	[Fact]
	public void TheStorageBuildingGivesTheStorageItsCapacity()
	{
		using (new ParkWorld())
		{
			Assert.Equal(50, StorageManager.Instance.GetTotalStorageSpace());
			ProductAsset fruit = ParkWorld.Product("fruit");
			Assert.True(StorageManager.Instance.CanStore(new List<ProductAmount> { new ProductAmount(fruit, 50) }));
			Assert.False(StorageManager.Instance.CanStore(new List<ProductAmount> { new ProductAmount(fruit, 51) }));
		}
	}

	[Fact]
	public void ADepotWorkshopAndTakeawayPlacedThisSessionAreRegisteredAsLoadedOnesSoTheHudsButtonsReachThem()
	{
		using (new ParkWorld())
		{
			BuildingInstance depot = ParkWorld.Place(GameSetup.data.depot, -1, 2);
			BuildingInstance workshop = ParkWorld.Place(GameSetup.data.workshop, 1, 0);
			BuildingInstance takeaway = ParkWorld.Place(GameSetup.data.takeaway, 1, 1);
			Assert.Same(depot, SupplyManager.Instance.suppliesBuildingInstance);
			Assert.Same(GameSetup.data.van, SupplyManager.Instance.GetVehicle(0).vehicleAsset);
			Assert.Same(workshop, Builder.Buildings.workshopBuildingInstance);
			Assert.Same(takeaway, Builder.Buildings.takeawayBuildingInstance);

			// The HUD's buttons.
			ParkWorld.Frames(30);
			Ui.Click(Builder.Hud, "SupplyButton");
			Assert.IsType<SuppliesHud>(Builder.Buildings.currentHud);
			Builder.TapGround();
			Ui.Click(Builder.Hud, "TakeawayButton");
			Assert.True(Builder.Showing(MessageBox.MessageActionType.ActionLocked)); // orders open at a later level
			Ui.Click(Ui.Shown, "Ok");
			Builder.TapGround();
			Ui.Click(Builder.Hud, "WorkshopButton");
			Assert.IsType<WorkshopHud>(Builder.Buildings.currentHud);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	/// <summary>Production's saved timer runs in real time (the load's own time does not count), so it is left out.</summary>
	static string Timeless(string compData)
	{
		return System.Text.RegularExpressions.Regex.Replace(compData ?? "", @"prodsimple=[^|]*", "prodsimple=");
	}

	/// <summary>Each building as the park shows it, with its saved category and component data, and every product's amount.</summary>
	static string[] Park()
	{
		Dictionary<string, BuildingInfo> rows = SerializationManager.Instance.LoadBuildings(GameSetup.MapId).ToDictionary(b => b.name);
		return Builder.Buildings.buildingList.Select(b => string.Join(" ", b.id, b.databaseId, b.name, b.buildingAsset.id, rows[b.name].categId,
				b.transform.localPosition + Vector3.zero /* a dragged corner may stand at -0 */, b.model.GetRotation(), Timeless(rows[b.name].compData), b.currentState))
			.OrderBy(s => s)
			.Concat(GameSetup.data.builderAsset.productList.Select(p => p.id + " " + StorageManager.Instance.GetStorageItemAmount(p)))
			.ToArray();
	}

	[Fact]
	public void AParkSavedWhilePlayingReloadsWithTheSameBuildingsAndProducts()
	{
		using (var world = new ParkWorld())
		{
			Builder.Drop(GameSetup.data.farm, 5, 1);
			Builder.Press("rotate");
			Builder.Press("accept");
			Builder.Tap(3, 4);
			Builder.Press("move");
			Builder.DragTo(5, 4);
			Builder.Press("accept");
			ParkWorld.Frames(200); // the drone reaches the new farm and starts building it
			string[] before = Park();
			Assert.Equal(11, before.Length - GameSetup.data.builderAsset.productList.Count);

			world.Restart();
			Assert.Equal(string.Join("\n", before), string.Join("\n", Park()));
		}
	}

	[Fact]
	public void APavilionPricedInGemsAsksFirstNoTakesItAwayYesPaysAndItStaysAfterARestart()
	{
		using (var world = new ParkWorld())
		{
			Builder.Drop(GameSetup.data.pavilion, 5, 4);
			Clicks.On(BuildingMenu.Instance.GetComponentsInChildren<BuildingMenuButton>().First(b => b.data.itemId.Value == "accept").Rect2D);
			Assert.True(Builder.Showing(MessageBox.MessageActionType.ConfirmAction));
			Ui.Click(Ui.Shown, "No");
			ParkWorld.Frames(1);
			Assert.Null(Prod.Building("pavilion"));
			Assert.Equal(10, ParkWorld.Amount("gems"));

			Builder.Drop(GameSetup.data.pavilion, 5, 4);
			Clicks.On(BuildingMenu.Instance.GetComponentsInChildren<BuildingMenuButton>().First(b => b.data.itemId.Value == "accept").Rect2D);
			Ui.Click(Ui.Shown, "Yes");
			Assert.Equal(7, ParkWorld.Amount("gems"));
			Assert.False(Prod.Building("pavilion").IsBuilding());
			world.Restart();
			Assert.Equal("normal", Prod.Building("pavilion").currentState);
			Assert.Equal(7, ParkWorld.Amount("gems"));

			// Without the gems it is refused as it is dropped.
			StorageManager.Instance.SetAmountTo(ParkWorld.Product("gems"), 2);
			Assert.Null(Builder.Drop(GameSetup.data.pavilion, 5, 1));
			Assert.True(Builder.Showing(MessageBox.MessageActionType.InsufficientResources));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void TheTokenMachineBoughtFromTheBuildPanelProducesOnceItsStartUpClipHasRunAndAClickCollectsItsTokenKeptAfterARestart()
	{
		using (var world = new ParkWorld())
		{
			Hud.Press("Build");
			Hud.Category("buildings");
			Clicks.Drag(Hud.Item(Hud.Main.contentList, "tokenmachine").Rect2D.GetScreenRect().center, Builder.Hud.Rect2D.canvas.CanvasToScreen(Builder.CellPoint(5, 4)));
			var machine = Builder.Buildings.m_tempBuilding.GetComponent<BuildingComponent_ProdSimple>();
			Assert.False(machine.canProduce);
			Assert.True(Builder.Press("accept"));
			Assert.True(ParkWorld.RunUntil(() => machine.canProduce, 60), "the start-up clip has not run");
			Ui.Tap(machine.buildingInstance);
			Assert.Equal(3, ParkWorld.Amount("tokens"));

			// A minute passes (production runs on the real clock): the token's icon shows and a click collects it.
			machine.startTime -= 60;
			Assert.True(ParkWorld.RunUntil(() => machine.buildingInstance.model.IsIconVisible(), 60), "no token was made");
			Ui.Tap(machine.buildingInstance);
			Assert.Equal(4, ParkWorld.Amount("tokens"));

			// A machine saved a minute before the game was closed has its token when it is open again.
			machine = Prod.Reopen(world, "tokenmachine", "prodsimple", Prod.Ago(61) + ",0,0").GetComponent<BuildingComponent_ProdSimple>();
			Assert.True(ParkWorld.RunUntil(() => machine.canProduce, 60), "the start-up clip has not run");
			Ui.Tap(machine.buildingInstance);
			Assert.Equal(5, ParkWorld.Amount("tokens"));
			world.Restart();
			Assert.Equal(5, ParkWorld.Amount("tokens"));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void ClickingTheHangarOpensItsDronesWindowWhoseBuyButtonBuysTheSecondDroneKeptAfterARestart()
	{
		using (var world = new ParkWorld())
		{
			Clicks.OnWorld(Prod.Building("hangar").GetCenterPosition());
			Ui.Clips();
			var window = (DronesWindowContent)Ui.Window.GetContent();
			var first = (DroneListItem)window.dronesList.itemList[0];
			var second = (DroneListItem)window.dronesList.itemList[1];
			Assert.True(first.idleLayer.gameObject.activeSelf && second.availableLayer.gameObject.activeSelf);
			Assert.Equal("Drones build, repair and clear for you.", window.popupTextGeneric.text);
			// The second drone shows its price (stored / cost), the actions' row lies along the window.
			Assert.Equal("100/50", ((ItemWithAmountListItem)second.buyCost.itemList[0]).amountText.text);
			Assert.All(window.actionList.itemList, a => Assert.True(a.Rect2D.GetScreenRect().width > 50f, "an action has no area"));

			// Too few coins: refused.
			StorageManager.Instance.SetAmountTo(ParkWorld.Product("coins"), 40);
			Clicks.On(Ui.Button(second, "Buy").Rect2D);
			Assert.True(Builder.Showing(MessageBox.MessageActionType.InsufficientResources));
			Assert.Equal(DroneStatusEnum.buyable, Builder.Buildings.droneBuilding.GetDroneStatus(1));
			Ui.Click(Ui.Shown, "Ok");

			StorageManager.Instance.SetAmountTo(ParkWorld.Product("coins"), 100);
			Clicks.On(Ui.Button(second, "Buy").Rect2D);
			Assert.Equal(50, Builder.Coins);
			Assert.True(second.idleLayer.gameObject.activeSelf);
			world.Restart();
			Assert.Equal(DroneStatusEnum.available, Builder.Buildings.droneBuilding.GetDroneStatus(1));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}
}
