using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>Shared steps of the transport tests: the entrance, the supply depot and its vehicles, the park's guests.</summary>
static class Transport
{
	public static BuildingComponent_Entrance Entrance { get { return BuildingManager.Instance.parkEntrance.buildingInstance.GetComponent<BuildingComponent_Entrance>(); } }

	/// <summary>The park with a supply depot north of the road, started again: the depot joins the supplies when it loads.</summary>
	public static ParkWorld ParkWithDepot()
	{
		var world = new ParkWorld();
		ParkWorld.Place(GameSetup.data.depot, -1, 2);
		world.Restart();
		return world;
	}

	/// <summary>The cargo grid's cells of the selected vehicle.</summary>
	public static SuppliesProductCargoItem[] Cells(SuppliesHud hud) { return hud.cargoWidget.GetComponentsInChildren<SuppliesProductCargoItem>(); }

	/// <summary>Where the supplied product shows in the depot's product list (on screen).</summary>
	public static Vector2 Product(SuppliesHud hud, ProductWithDuration product)
	{
		return hud.productWidget.itemList.Single(i => ((SuppliesProductItemData)i.data).product == product).Rect2D.GetScreenRect().center;
	}

	public static int Count(ActorModeEnum mode) { return CharacterManager.Instance.crowdList.Count(a => a.mode == mode); }
}

public class TransportTests
{
	// --- Guests ---

	[Fact]
	public void LoadedParkPlacesTheEntrancesGuestsOnItsRoads()
	{
		using (new ParkWorld())
		{
			Assert.Equal(3, CharacterManager.Instance.crowdList.Count);
			TownMap map = LevelManager.Instance.townMap;
			foreach (Actor guest in CharacterManager.Instance.crowdList)
				{
					// On the road column north of the entrance (they may have started walking).
					Vector3 at = guest.transform.localPosition;
					Assert.Equal(-0.5f, at.x, 3);
					Assert.InRange(at.z, -2f, 2f);
				}
			Assert.Equal(3, Transport.Count(ActorModeEnum.roam));
		}
	}

	[Fact]
	public void FromTheStartGuestsArrivePayAtTheBarrierLeaveByTheExitAndNewOnesComeWithinThePopulation()
	{
		using (new ParkWorld())
		{
			var guests = new HashSet<Actor>(CharacterManager.Instance.crowdList);
			Waypoint[] exit = BuildingManager.Instance.parkEntrance.guestExitData.queue.GetWaypoints;
			bool queuedAtExit = false;
			// Only frames pass: five minutes of the park, in one-second steps.
			for (int s = 0; s < 300; s++)
			{
				ParkWorld.Frames(30);
				Assert.InRange(CharacterManager.Instance.crowdList.Count, 3, 5);
				guests.UnionWith(CharacterManager.Instance.crowdList);
				queuedAtExit |= exit.Any(w => w.currentActor != null && w.currentActor.mode == ActorModeEnum.unspawn);
				if (s == 20)
				{
					// The two the population still held came through the gates, each paying a coin.
					Assert.Equal(5, Transport.Count(ActorModeEnum.roam));
					Assert.Equal(2, Transport.Entrance.data.coins);
				}
			}
			Assert.True(ParkWorld.RunUntil(() => Transport.Count(ActorModeEnum.roam) == 5, 600));
			guests.UnionWith(CharacterManager.Instance.crowdList);
			Assert.True(queuedAtExit);
			int left = guests.Count(g => g == null);
			Assert.InRange(left, 3, 10);              // more than one round left by the exit
			Assert.Equal(guests.Count - 5, left);     // and as many came in their place
			Assert.Equal(guests.Count - 3, Transport.Entrance.data.coins); // every newcomer paid once
			ParkEntrance gates = BuildingManager.Instance.parkEntrance;
			Assert.False(gates.leftEntrance.isOpen || gates.rightEntrance.isOpen);

			int coins = ParkWorld.Amount("coins"), paid = Transport.Entrance.data.coins;
			Clicks.OnWorld(gates.buildingInstance.GetCenterPosition());
			Assert.Equal(coins + paid, ParkWorld.Amount("coins"));
			Assert.Equal(0, Transport.Entrance.data.coins);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void TheCrowdNeverOutgrowsThePopulationAndIsRestoredOnReload()
	{
		using (var world = new ParkWorld())
		{
			ParkWorld.Frames(600);
			CharacterManager.Instance.SpawnGuests(); // a batch more finds the park full
			Assert.Equal(5, CharacterManager.Instance.crowdList.Count);
			Assert.Equal(5, Transport.Entrance.data.crowdSize);
			world.Restart();
			Assert.Equal(5, CharacterManager.Instance.crowdList.Count);
			Assert.Equal(2, Transport.Entrance.data.coins);
		}
	}

	// --- Supplies: the depot's slots and couriers, driven as the supplies HUD drives them ---

	[Fact]
	public void ADepotStartsWithAVanInItsFirstSlot()
	{
		using (ParkWorld world = Transport.ParkWithDepot())
		{
			Assert.Equal("depot", SupplyManager.Instance.suppliesBuildingInstance.buildingAsset.id);
			Assert.Same(GameSetup.data.van, SupplyManager.Instance.GetVehicle(0).vehicleAsset);
			Assert.Null(SupplyManager.Instance.GetVehicle(1));
		}
	}

	[Fact]
	public void BuyingASlotPaysItsCostAndKeepsItsVanOverAReload()
	{
		using (ParkWorld world = Transport.ParkWithDepot())
		{
			Assert.True(SupplyManager.Instance.CanBuySlot(1));
			var hud = Prod.OpenHud<SuppliesHud>(SupplyManager.Instance.suppliesBuildingInstance);
			Clicks.On(hud.fleetWidget.itemList[1].Rect2D); // the slot for sale
			Prod.Answer("Yes");
			Assert.Equal(80, ParkWorld.Amount("coins"));
			Assert.False(SupplyManager.Instance.CanBuySlot(1));
			world.Restart();
			Assert.Same(GameSetup.data.van, SupplyManager.Instance.GetVehicle(1).vehicleAsset);
			Assert.Equal(1, SupplyManager.Instance.GetVehicleIndex(1));
		}
	}

	[Fact]
	public void DepotTappedLoadsDraggedGoodsDispatchesItsVanSpeedsItUpForGemsAndCollectsTheDeliveryKeptOverARestart()
	{
		using (var world = new ParkWorld())
		{
			BuildingInstance depot = ParkWorld.Place(GameSetup.data.depot, -1, 2);
			ParkWorld.Frames(30);
			var hud = Prod.OpenHud<SuppliesHud>(depot);
			Assert.Equal(2, hud.fleetWidget.itemList.Count); // the van's slot and one for sale
			Clicks.On(hud.fleetWidget.itemList[1].Rect2D); // the slot for sale: bought for 20 coins, its van picked
			Prod.Answer("Yes");
			Assert.Equal(1, hud.fleetWidget.GetSelectedSlot());
			Ui.Click(hud, "Dispatch");
			Assert.True(Builder.Showing(MessageBox.MessageActionType.CurrierEmpty));
			Ui.Click(Ui.Shown, "Ok");

			// A long press on a product shows its tooltip until released.
			SuppliesProductItemTooltip tip = hud.productItemTooltip;
			Clicks.Hold(Transport.Product(hud, GameSetup.data.suppliedWood), 1f);
			Assert.True(tip.tooltipLayer[0].layerObject.activeInHierarchy);
			Assert.Equal(new[] { "wood", "5m", "1" }, new[] { tip.itemTitle.text, tip.itemDuration.text, tip.itemCost.costValue.text });
			Clicks.Release();
			Assert.False(tip.tooltipLayer[0].layerObject.activeInHierarchy);

			SuppliesProductCargoItem[] cells = Transport.Cells(hud);
			Assert.Equal(2, cells.Length); // the van's 1 x 2 cargo
			Clicks.Drag(Transport.Product(hud, GameSetup.data.suppliedWood), cells[0].Rect2D.GetScreenRect().center);
			Clicks.Drag(Transport.Product(hud, GameSetup.data.suppliedFruit), cells[1].Rect2D.GetScreenRect().center);
			Assert.Equal(2, hud.cargoWidget.GetCount());
			Ui.Click(hud, "Dispatch");
			Vehicle van = SupplyManager.Instance.GetVehicle(1);
			Assert.Equal(new[] { GameSetup.data.suppliedWood, GameSetup.data.suppliedFruit }, van.productList);
			Assert.Equal(100 - 20 - 5 - 2, ParkWorld.Amount("coins")); // the slot, the van's run and a coin a product
			Assert.Equal(5, SupplyManager.Instance.GetSpeedUpCost(1).amount); // five minutes left
			// The van's slot shows the time left of its run, counting down.
			var vanSlot = (SuppliesFleetItem)hud.fleetWidget.itemList[1];
			string left = Ui.TextIn(vanSlot.returnTimeText, vanSlot.Rect2D);
			Assert.Matches("^4m 5[0-9]s$", left);
			System.Threading.Thread.Sleep(1100);
			ParkWorld.Frames(1);
			Assert.Matches("^4m [45][0-9]s$", Ui.TextIn(vanSlot.returnTimeText, vanSlot.Rect2D));
			Assert.NotEqual(left, Ui.TextIn(vanSlot.returnTimeText, vanSlot.Rect2D));

			Prod.Storage.ConsumeProduct(ParkWorld.Product("gems"), 8);
			Ui.Click(hud, "SpeedUp");
			Assert.True(Builder.Showing(MessageBox.MessageActionType.InsufficientResources));
			Ui.Click(Ui.Shown, "Ok");
			Assert.False(van.ReadyForCollect());

			world.Restart();
			Prod.Storage.StoreProduct(ParkWorld.Product("gems"), 8);
			var badge = Ui.Button(Builder.Hud, "SupplyButton").GetComponent<SuppliesButtonBadgeHelper>();
			Assert.False(badge.badge.activeSelf);
			Ui.Click(Builder.Hud, "SupplyButton");
			hud = Assert.IsType<SuppliesHud>(BuildingManager.Instance.currentHud);
			Clicks.On(hud.fleetWidget.itemList[1].Rect2D); // the van on its way
			Ui.Click(hud, "SpeedUp");
			Prod.Answer("Yes");
			Assert.Equal(5, ParkWorld.Amount("gems"));
			int fruit = ParkWorld.Amount("fruit");
			ParkWorld.Frames(2);
			// The HUD's supply button shows its badge and the loaded courier while the cargo waits, until the last of it is collected.
			Assert.True(badge.badge.activeSelf);
			Assert.Same(badge.courierWithOrderSprite, badge.courierMesh.GetSprite());
			Clicks.On(Transport.Cells(hud)[0].Rect2D); // the wood alone
			Assert.Equal(1, ParkWorld.Amount("wood"));
			Assert.True(badge.badge.activeSelf);
			Ui.Click(hud, "Collect");
			Assert.Equal(fruit + 1, ParkWorld.Amount("fruit"));
			Assert.False(SupplyManager.Instance.GetVehicle(1).HasProducts());
			Assert.False(badge.badge.activeSelf);
			Assert.Same(badge.courierEmptySprite, badge.courierMesh.GetSprite());
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void TheKitchensSuppliesButtonOpensTheDepotWhoseBackButtonReturnsToTheKitchen()
	{
		using (ParkWorld world = Transport.ParkWithDepot())
		{
			var depot = Prod.OpenHud<SuppliesHud>(SupplyManager.Instance.suppliesBuildingInstance);
			Assert.False(depot.backButton.gameObject.activeSelf); // opened from the park: nothing to go back to
			Clicks.At(new Vector2(5, 5));
			BuildingInstance kitchen = Prod.Place(GameSetup.data.kitchen, 5, 4);
			ParkWorld.Frames(30);
			var hud = Prod.OpenHud<ProductionHud>(kitchen);
			Ui.Click(hud, "Supplies");
			Assert.Same(depot, BuildingManager.Instance.currentHud);
			Assert.False(hud.gameObject.activeSelf);
			Ui.Click(depot, "Back");
			Assert.Same(hud, BuildingManager.Instance.currentHud);
			Assert.Same(kitchen, hud.BuildingData.buildingInstance);
			Assert.True(hud.gameObject.activeSelf && !depot.gameObject.activeSelf);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void TheTruckUnlocksAtItsLevelAndReplacesTheVanWhenBought()
	{
		using (var world = new ParkWorld())
		{
			BuildingInstance depot = ParkWorld.Place(GameSetup.data.depot, -1, 2);
			ParkWorld.Frames(30);
			var hud = Prod.OpenHud<SuppliesHud>(depot);
			Ui.Click(hud, "Locked"); // the truck comes at level 1
			Assert.True(Builder.Showing(MessageBox.MessageActionType.ActionLocked));
			Ui.Click(Ui.Shown, "Ok");
			StorageManager.Instance.StoreProduct(new ProductAmount(ParkWorld.Product("xp"), 100));
			Progress.CloseLevelUp();
			hud = Prod.OpenHud<SuppliesHud>(depot);
			Ui.Click(hud, "Buy");
			Assert.Same(GameSetup.data.van, SupplyManager.Instance.GetVehicle(0).vehicleAsset); // until confirmed
			Prod.Answer("Yes");
			Assert.Same(GameSetup.data.truck, SupplyManager.Instance.GetVehicle(0).vehicleAsset);
			Assert.Equal(4, Transport.Cells(hud).Length); // its 2 x 2 cargo
			Assert.Equal(100 - 30 + 50, ParkWorld.Amount("coins"));
			Assert.False(hud.cargoWidget.upgradePossibleLayer.activeSelf || hud.cargoWidget.upgradeLockedLayer.activeSelf); // the last of the slot's vehicles
			// Fruit dropped on each cell loads it, the lower row's too.
			foreach (SuppliesProductCargoItem cell in Transport.Cells(hud))
				Clicks.Drag(Transport.Product(hud, GameSetup.data.suppliedFruit), cell.Rect2D.GetScreenRect().center);
			Assert.Equal(4, hud.cargoWidget.GetCount());
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}
}
