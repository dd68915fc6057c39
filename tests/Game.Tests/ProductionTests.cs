using System.Linq;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The production area's steps: placing a building, amounts, and time passing while the game is closed.</summary>
static class Prod
{
	public static StorageManager Storage { get { return StorageManager.Instance; } }

	public static BuildingInstance Building(string assetId) { return BuildingManager.Instance.buildingList.FindLast(b => b.buildingAsset.id == assetId); }

	/// <summary>The player drops the building from the building list onto cell (row, column) and accepts; it costs 10 coins.</summary>
	public static BuildingInstance Place(BuildingAsset asset, int row, int column)
	{
		Builder.Drop(asset, row, column);
		ParkWorld.Frames(1);
		Assert.True(Builder.Press("accept"));
		ParkWorld.Frames(2);
		return Building(asset.id);
	}

	/// <summary>The game is closed, the building's saved component data is as given (times set back), and it starts again.</summary>
	public static BuildingInstance Reopen(ParkWorld world, string assetId, string component, string data)
	{
		string saved = SerializationManager.Instance.Query("SELECT CompData FROM Buildings WHERE AssetId = @p0;", assetId).Rows[0]["CompData"] as string ?? "";
		saved = Regex.Replace(saved, component + "=[^|]*\\|", "") + component + "=" + data + "|";
		SerializationManager.Instance.Execute("UPDATE Buildings SET CompData = @p0 WHERE AssetId = @p1;", saved, assetId);
		world.Restart();
		ParkWorld.Frames(2);
		return Building(assetId);
	}

	/// <summary>A click on the building (the camera first settles on it), which opens its HUD.</summary>
	public static T OpenHud<T>(BuildingInstance building) where T : BuildingHud
	{
		Clicks.OnWorld(building.GetCenterPosition());
		return Assert.IsType<T>(BuildingManager.Instance.currentHud);
	}

	/// <summary>A click on the answer's button of the message box shown.</summary>
	public static void Answer(string answer)
	{
		Assert.True(WindowManager.Instance.messageBox.gameObject.activeSelf, "no message box");
		Ui.Click(Ui.Shown, answer);
	}

	public static string Ago(double seconds) { return (TimeManager.UtcTime - seconds).ToString(System.Globalization.CultureInfo.InvariantCulture); }
}

public class ProductionTests
{
	static GameData D { get { return GameSetup.data; } }

	[Fact]
	public void FarmYieldsFruitOnceItsTimeHasPassedAndATapStoresIt()
	{
		using (var world = new ParkWorld())
		{
			BuildingInstance farm = Prod.Building("farm");
			Clicks.OnWorld(farm.GetCenterPosition());
			Assert.Equal(0, ParkWorld.Amount("fruit"));

			// A minute passes while the game is closed (startTime, elapsed, first cycle).
			farm = Prod.Reopen(world, "farm", "prodsimple", Prod.Ago(61) + ",0,0");
			Assert.True(farm.GetComponent<BuildingComponent_ProdSimple>().CanCollect());
			Clicks.OnWorld(farm.GetCenterPosition());
			Assert.Equal(5, ParkWorld.Amount("fruit"));
			Assert.False(farm.GetComponent<BuildingComponent_ProdSimple>().CanCollect());
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void FarmKeepsItsYieldWhenTheStorageCannotHoldIt()
	{
		using (var world = new ParkWorld())
		{
			BuildingInstance farm = Prod.Reopen(world, "farm", "prodsimple", Prod.Ago(61) + ",0,0");
			int space = Prod.Storage.GetAvailableStorageSpace();
			Prod.Storage.StoreProduct(D.fruit, space - 4);
			Clicks.OnWorld(farm.GetCenterPosition());
			Assert.Equal(space - 4, ParkWorld.Amount("fruit"));
			Assert.True(farm.GetComponent<BuildingComponent_ProdSimple>().CanCollect());
		}
	}
	[Fact]
	public void BakeryWindowFromItsMenuQueuesDraggedBreadSkipsCollectsAndBuysAQueueSlot()
	{
		using (var world = new ParkWorld())
		{
			var bakery = Prod.Place(D.bakery, 5, 4).GetComponent<BuildingComponent_Production>();
			Prod.Storage.StoreProduct(D.fruit, 4);
			Ui.Tap(bakery.buildingInstance);
			Clicks.On(Ui.MenuButtons().Single(b => b.data.itemId.Value == GameData.ProxyItemId).Rect2D);
			Ui.Clips();
			var window = Assert.IsType<ProductionWindowContent>(Ui.Window.GetContent());
			Assert.Equal(new[] { "fruit 2" }, Ui.Rows(((AvailableProductListItem)window.availableProducts.itemList[0]).productList.itemList)); // the bread's cost

			Vector2 bread = window.availableProducts.itemList[0].Rect2D.GetScreenRect().center, queue = window.queuedProducts.Rect2D.GetScreenRect().center;
			for (int i = 0; i < 3; i++) Clicks.Drag(bread, queue); // the third finds no fruit left
			Assert.Equal(0, ParkWorld.Amount("fruit"));
			Assert.Equal(0, bakery.currentProduct);
			Assert.Equal(new[] { 0, -1 }, bakery.queuedProducts);
			Assert.Equal(new[] { "bread", "" }, Ui.Rows(window.queuedProducts.itemList)); // the second slot free

			Clicks.On(window.skipButton.Rect2D);
			Prod.Answer("Yes");
			Assert.Equal(9, ParkWorld.Amount("gems"));
			System.Threading.Thread.Sleep(1000); // the skip leaves the bread's last second (of the clock's time)
			Assert.True(ParkWorld.RunUntil(() => bakery.finishedProducts[0] == 0));
			Assert.Equal(new[] { "bread" }, Ui.Rows(window.finishedProducts.itemList));
			Clicks.On(window.finishedProducts.itemList[0].Rect2D);
			Assert.Equal(2, ParkWorld.Amount("bread"));

			Clicks.On(window.expandQueueButton.Rect2D);
			Prod.Answer("Yes");
			Assert.Equal(3, bakery.queueSize);
			Assert.Equal(80, ParkWorld.Amount("coins"));
			world.Restart();
			Assert.Equal(3, Prod.Building("bakery").GetComponent<BuildingComponent_Production>().queueSize);
			Assert.Equal(2, ParkWorld.Amount("bread"));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void BakeryPausesWhileItsFinishedSlotIsFullAndResumesOnCollect()
	{
		using (var world = new ParkWorld())
		{
			Prod.Place(D.bakery, 5, 4);
			// One bread finished and one baked past its time: the finished slot is full, so the second waits.
			var bakery = Prod.Reopen(world, "bakery", "production", "0," + Prod.Ago(40) + ",2,1,-1!-1,-1,!0,").GetComponent<BuildingComponent_Production>();
			Assert.True(bakery.currentProductPausedTime > 0);
			Assert.Equal(0, bakery.currentProduct);
			Assert.True(bakery.CollectProduct(0));
			ParkWorld.Frames(1);
			Assert.Equal(-1, bakery.currentProduct);
			Assert.Equal(new[] { 0 }, bakery.finishedProducts);
		}
	}

	[Fact]
	public void KitchenTappedCooksAPieDraggedOntoASlotSpeedsItUpCollectsItPaysTheCookLevelAndSellsASlot()
	{
		using (var world = new ParkWorld())
		{
			Prod.Place(D.kitchen, 5, 4);
			Assert.Same(D.kitchen.uiSprite, ((BuildingWidgetDragItem)Builder.Hud.contentList.dragItem).buildingIcon.GetSprite()); // the kitchen was under the finger
			ParkWorld.Frames(30);
			var hud = Prod.OpenHud<ProductionHud>(Prod.Building("kitchen"));
			var kitchen = hud.BuildingData;
			Rect screen = new Rect(0f, 0f, Screen.width, Screen.height);
			Assert.False(screen.Contains(MainGameObject.Instance.topBar.coinsItem.GetScreenRect().center), "the top bar shows on the kitchen's HUD");
			ProductionWorkItem[] slots = hud.cooksList.GetComponentsInChildren<ProductionWorkItem>();
			Gfx2DListItem pie = hud.productsList.itemList[0], cake = hud.productsList.itemList[1];
			var bar = hud.GetComponentInChildren<ProductionCookLevelHelper>();
			Assert.Equal("0", bar.currentLevelText.text);
			Assert.Equal(0f, Progress.Filled(bar.cookXPBar));

			// A long press on the locked cake shows its unlock level while held; the release, a tap too, leaves it two seconds more.
			ProductionProductItemTooltip tip = hud.productItemTooltip;
			Clicks.Hold(cake.Rect2D.GetScreenRect().center, 1f);
			Assert.True(tip.tooltipLayer[1].layerObject.activeInHierarchy && !tip.tooltipLayer[0].layerObject.activeSelf);
			Assert.Equal("Cook level 1", tip.itemLockedMessage.text);
			Clicks.Release();
			Assert.True(ParkWorld.RunUntil(() => !tip.tooltipLayer[1].layerObject.activeInHierarchy, 90), "the dish's tooltip stays");
			Clicks.On(pie.Rect2D);
			ParkWorld.Frames(2);
			Assert.True(tip.tooltipLayer[0].layerObject.activeInHierarchy);
			Assert.Equal("pie", tip.itemTitle.text);
			Assert.Equal(new[] { "fruit 0/2" }, Ui.Rows(tip.costList.itemList)); // its 2 fruit, none held

			Clicks.Drag(pie.Rect2D.GetScreenRect().center, slots[0].Rect2D.GetScreenRect().center);
			Assert.Same(D.pie.uiSprite, ((ProductionProductItem)hud.productsList.dragItem).productIconAvailable.GetSprite()); // the pie was under the finger
			Prod.Answer("No"); // no fruit: buying it with gems is offered and declined
			Assert.Null(kitchen.cookList.Find(c => c.product != null)); // no fruit: nothing cooks
			Prod.Storage.StoreProduct(D.fruit, 2);
			Clicks.Drag(pie.Rect2D.GetScreenRect().center, slots[0].Rect2D.GetScreenRect().center);
			Assert.Equal(D.pie, kitchen.cookList[0].product);
			Assert.Equal(0, ParkWorld.Amount("fruit"));

			Clicks.On(slots[0].Rect2D); // speed up, paid in gems once confirmed
			Assert.Equal("1", Ui.Shown.buttonProductAmount.text); // the box asks the slot's price
			Prod.Answer("Yes");
			Assert.Equal(9, ParkWorld.Amount("gems"));
			ParkWorld.Frames(2);
			Assert.Equal(ProductionWorkItem.PopupType.Complete, slots[0].currentType);
			Clicks.On(slots[0].Rect2D); // collect: the pie, its coins and the cook's first level, whose popup pays a gem and shows the cake unlocked
			ParkWorld.Frames(2);
			Assert.Equal(1, ParkWorld.Amount("pie"));
			Assert.Equal(1, kitchen.GetCurrentCookLevel());
			Assert.Equal("1", bar.currentLevelText.text);
			Assert.Equal(0.25f, Progress.Filled(bar.cookXPBar), 3); // 5 of the 20 xp of level 2
			Assert.Equal(bar.cookXPBar.progressFillItem.GetScreenRect().xMax, bar.currentLevelIcon.Rect2D.GetScreenRect().xMin, 3); // the level at the fill's end
			var popup = hud.GetComponentInChildren<ProductionCookLevelUpPopup>();
			Assert.True(popup != null);
			Assert.Equal(new[] { "gems 1" }, Ui.Rows(popup.rewardItemsList.itemList));
			Assert.Equal(10, ParkWorld.Amount("gems"));
			Assert.Equal(new[] { "cake" }, Ui.Rows(popup.unlockedItemsList.itemList));
			Clicks.On(Ui.Button(popup, "Close").Rect2D);
			Assert.False(popup.gameObject.activeSelf);
			Clicks.Drag(slots[1].Rect2D.GetScreenRect().center, slots[0].Rect2D.GetScreenRect().center); // a swipe over the slots stays on them
			Assert.True(hud.gameObject.activeSelf);

			Clicks.On(slots[2].Rect2D); // the third slot, bought for 20 coins
			Prod.Answer("Yes");
			Assert.Equal(3, kitchen.cookSlots);
			Assert.Equal(100 - 10 + 3 - 20, ParkWorld.Amount("coins"));
			Clicks.At(new Vector2(5, 5)); // a click on the park closes the HUD, which no longer takes the clicks on its place
			Assert.False(hud.gameObject.activeSelf);
			Assert.True(screen.Contains(MainGameObject.Instance.topBar.coinsItem.GetScreenRect().center), "the top bar stays off the screen");
			world.Restart();
			kitchen = Prod.Building("kitchen").GetComponent<BuildingComponent_ProdAdvanced>();
			Assert.Equal(3, kitchen.cookSlots);
			Assert.Equal(10, kitchen.cookXp);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void TheArrowsBesideTheKitchensHudShowTheOtherKitchenAndStayHiddenUntilAKitchenIsOpen()
	{
		using (new ParkWorld())
		{
			// Before a kitchen's HUD shows the arrows, a drag where the next one stands moves the park.
			Vector3 view = Camera.main.transform.position;
			Clicks.Drag(new Vector2(1248, 360), new Vector2(948, 360));
			Assert.NotEqual(view, Camera.main.transform.position);

			BuildingInstance first = Prod.Place(D.kitchen, 5, 4), second = Prod.Place(D.kitchen, 5, 1);
			ParkWorld.Frames(30);
			var hud = Prod.OpenHud<ProductionHud>(first);
			Clicks.On(Ui.Button(BuildingMenu.Instance.nextBuildingArrow.transform, "Button").Rect2D);
			Assert.True(ParkWorld.RunUntil(() => hud.BuildingData.buildingInstance == second, 30), "the HUD does not show the other kitchen");
			Clicks.On(Ui.Button(BuildingMenu.Instance.previousBuildingArrow.transform, "Button").Rect2D);
			Assert.True(ParkWorld.RunUntil(() => hud.BuildingData.buildingInstance == first, 30), "the HUD does not show the first kitchen again");
			Clicks.At(new Vector2(5, 5));
			Assert.False(hud.gameObject.activeSelf || BuildingMenu.Instance.nextBuildingArrow.activeSelf);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void WorkshopTappedTakesTheBreadAskedStartsItsOrderSpeedsItUpPaysItsRewardsAndMakesTheNextOrder()
	{
		using (var world = new ParkWorld())
		{
			Prod.Place(D.workshop, 5, 4); // no kitchen: the next order asks for what the starter park makes
			ParkWorld.Place(D.depot, -1, 2);
			ParkWorld.Frames(30);
			var hud = Prod.OpenHud<WorkshopHud>(Prod.Building("workshop"));
			var workshop = Prod.Building("workshop").GetComponent<BuildingComponent_Workshop>();
			var card = (WorkshopOrderListItem)hud.orderList.itemList[0];
			Gfx2DButtonFast give = Ui.Button(hud.buyPopup, "Give");

			Clicks.On(Ui.Button(card.requiredProductsList.itemList[0], "Tap").Rect2D);
			Clicks.On(give.Rect2D);
			Prod.Answer("No"); // no bread: buying it is offered and declined
			Assert.Equal(BuildingComponentAsset_Workshop.OrderStatus.Unlocked, workshop.orders[0].status);
			Prod.Storage.StoreProduct(D.bread, 2);
			Clicks.On(Ui.Button(card.requiredProductsList.itemList[0], "Tap").Rect2D);
			Clicks.On(give.Rect2D);
			Assert.Equal(BuildingComponentAsset_Workshop.OrderStatus.Bussy, workshop.orders[0].status);
			Assert.Equal(0, ParkWorld.Amount("bread"));

			ParkWorld.Frames(5);
			// The busy card shows its time left inside it, clear of its buttons, counting down.
			string left = Ui.TextIn(card.remainingTime, card.Rect2D);
			Assert.Matches("^\\d+m \\d+s$", left);
			Assert.False(new[] { card.speedUpButton, card.openButton }.Any(b => b.GetComponent<Gfx2DRect>().GetScreenRect().Overlaps(card.remainingTime.Rect2D.GetScreenRect())), "the time is under a button");
			ParkWorld.Frames(40);
			string later = Ui.TextIn(card.remainingTime, card.Rect2D);
			Assert.Matches("^\\d+m \\d+s$", later);
			Assert.NotEqual(left, later);
			Clicks.On(card.speedUpButton.GetComponent<Gfx2DRect>());
			Prod.Answer("Yes");
			ParkWorld.Frames(5);
			Clicks.On(card.openButton.GetComponent<Gfx2DRect>());
			Assert.Equal(BuildingComponentAsset_Workshop.OrderStatus.Done, workshop.orders[0].status);
			ParkWorld.Frames(10);
			Clicks.On(card.rewardProductsList.itemList[0].Rect2D);
			Clicks.On(card.rewardProductsList.itemList[1].Rect2D);
			Assert.Equal(1, ParkWorld.Amount("pie"));
			Assert.Equal(BuildingComponentAsset_Workshop.OrderStatus.Unlocked, workshop.orders[0].status); // the next order
			Assert.Equal(D.fruit, workshop.orders[0].productsRequired[0].product);
			// A tap on the popup's icon of an ingredient closes the workshop and opens the depot.
			ParkWorld.Frames(10); // the card shows the next order
			Clicks.On(Ui.Button(card.requiredProductsList.itemList[0], "Tap").Rect2D);
			Clicks.On(Ui.Button(hud.buyPopup, "Product").Rect2D);
			Assert.IsType<SuppliesHud>(BuildingManager.Instance.currentHud);
			Clicks.At(new Vector2(5, 5));
			Assert.False(hud.gameObject.activeSelf);

			world.Restart();
			workshop = Prod.Building("workshop").GetComponent<BuildingComponent_Workshop>();
			Assert.Equal(BuildingComponentAsset_Workshop.OrderStatus.Unlocked, workshop.orders[0].status);
			Assert.Equal(5, workshop.orders[0].productsRequired[0].amount);
			Assert.Equal(1, ParkWorld.Amount("pie"));
			// Its save, loaded where the workshop has a second open slot, keeps its order and gets one for the new slot.
			workshop.workshopAsset.unlockOrderLevel.Add(new BuildingComponent_Workshop.OrderUnlockData { unlockLevel = 0, cost = new Cost() });
			workshop.LoadFromString(workshop.SaveToString());
			workshop.AfterLoad();
			Assert.Equal(new[] { 5, 5 }, workshop.orders.Select(o => o.productsRequired[0].amount));
			Assert.Equal(new[] { true, true }, workshop.slotsBought);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}
}
