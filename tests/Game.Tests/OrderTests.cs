using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The orders area's steps: a park whose visitors' orders are open, and the notice board opened on the selected order.</summary>
static class Orders
{
	public static GameData D { get { return GameSetup.data; } }

	/// <summary>Runs the body in a fresh park whose orders open at level 0.</summary>
	public static void InPark(Action<ParkWorld> body)
	{
		GameData.withOrders = true;
		try { using (var world = new ParkWorld()) body(world); }
		finally { GameData.withOrders = false; }
	}

	public static string[] Ids() { return QuestManager.Instance.SideQuests.Select(q => q.questId).OrderBy(x => x).ToArray(); }

	/// <summary>The board opened as the player opens it: a tap on the first visitor once he carries his order plate.</summary>
	public static NoticeBoardWindowContent OpenBoard()
	{
		var visitors = QuestManager.Instance.specialGuestList;
		Assert.True(ParkWorld.RunUntil(() => visitors.Count > 0 && visitors[0].plate != null && visitors[0].plate.gameObject.activeSelf), "no visitor carries an order");
		Clicks.OnWorld(visitors[0].transform.position + Vector3.up * 0.5f); // his body, which passes the tap on to his order plate
		return Assert.IsType<NoticeBoardWindowContent>(BuildingManager.Instance.currentHud);
	}

	public static void Click(Gfx2DButton button) { Clicks.On(button.Rect2D); }

	/// <summary>The takeaway placed, once the camera has settled on it.</summary>
	public static BuildingInstance Takeaway()
	{
		BuildingInstance takeaway = ParkWorld.Place(D.takeaway, 1, 1);
		ParkWorld.Frames(30);
		return takeaway;
	}

	/// <summary>The takeaway's cards once a tap on it has opened its hud.</summary>
	public static TakeAwayOrderListItem[] OpenCards(BuildingInstance takeaway)
	{
		var hud = Prod.OpenHud<TakeawayHud>(takeaway);
		return hud.orders.itemList.Cast<TakeAwayOrderListItem>().ToArray();
	}
}

public class OrderTests
{
	static GameData D { get { return Orders.D; } }

	[Fact]
	public void OrdersAreOfferedForTheUnlockedGoodsWithTheirRewardAndKeptAcrossARestart()
	{
		Orders.InPark(world =>
		{
			var orders = QuestManager.Instance.SideQuests;
			Assert.Equal(2, QuestManager.Instance.GetActiveSideQuestCount());
			foreach (var order in orders)
			{
				Assert.Equal(D.honey, order.requiredProducts.Single().product);
				Assert.InRange(order.requiredProducts[0].amount, 2, 4);
				Assert.Equal(D.coins, order.rewardProducts.Single().product);
				Assert.Equal(2 * order.requiredProducts[0].amount, order.rewardProducts[0].amount);
			}
			Assert.NotEqual(orders[0].questId, orders[1].questId);
			string[] ids = Orders.Ids();
			int[] asked = orders.OrderBy(q => q.questId).Select(q => q.requiredProducts[0].amount).ToArray();

			world.Restart();
			Assert.Equal(ids, Orders.Ids());
			Assert.Equal(asked, QuestManager.Instance.SideQuests.OrderBy(q => q.questId).Select(q => q.requiredProducts[0].amount));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		});
	}

	[Fact]
	public void NoOrdersBelowTheUnlockLevel()
	{
		using (new ParkWorld())
		{
			ParkWorld.Frames(5);
			Assert.Empty(QuestManager.Instance.SideQuests);
			Assert.Equal(0, QuestManager.Instance.GetActiveSideQuestCount());
		}
	}

	// --- Notice board ---

	[Fact]
	public void DeliveringAnOrderOnTheBoardTakesTheGoodsPaysTheRewardAndANewOrderTakesItsPlace()
	{
		Orders.InPark(world =>
		{
			// A visitor's plate shows his order, ready once its goods are stored.
			var visitors = QuestManager.Instance.specialGuestList;
			Assert.True(ParkWorld.RunUntil(() => visitors.Count == 2 && visitors.TrueForAll(v => v.plate != null)), "no visitor carries an order");
			var orders = QuestManager.Instance.questManagerAsset.proceduralQuestsData;
			Assert.All(visitors, v => Assert.Same(orders.sprite, v.plate.background.sprite));
			StorageManager.Instance.StoreProduct(D.honey, 4);
			ParkWorld.Frames(1);
			Assert.All(visitors, v => Assert.Same(orders.spriteReady, v.plate.background.sprite));
			NoticeBoardWindowContent board = Orders.OpenBoard();
			var order = QuestManager.Instance.GetCurrentSideQuest();
			TestActor visitor = QuestManager.Instance.GetCurrentVisitorWithQuest();
			int asked = order.requiredProducts[0].amount, coins = ParkWorld.Amount("coins");
			Assert.Equal("#" + order.visualQuestID, board.detailsPanel.questIndex.text);
			// The goods held / asked, and the reward.
			Assert.Equal("4/" + asked, ((ItemWithAmountListItem)Assert.Single(board.detailsPanel.requirementsList.itemList)).amountText.text);
			var reward = (ItemWithAmountListItem)Assert.Single(board.detailsPanel.rewardsList.itemList);
			Assert.Equal((2 * asked).ToString(), reward.amountText.text);
			Assert.True(board.detailsPanel.rewardsList.Rect2D.GetScreenRect().Contains(reward.Rect2D.GetScreenRect().center)); // the coins fly off from it

			Orders.Click(board.detailsPanel.completeQuestButton);
			Assert.Equal(4 - asked, ParkWorld.Amount("honey"));
			Assert.Equal(coins + 2 * asked, ParkWorld.Amount("coins"));
			Assert.DoesNotContain(order.questId, Orders.Ids());
			Assert.Equal(2, QuestManager.Instance.GetActiveSideQuestCount());
			// The served visitor has no order left; the board pages on to the next visitor's order.
			Assert.Null(visitor.plate);
			Assert.DoesNotContain(visitor, QuestManager.Instance.specialGuestList);
			ParkWorld.Frames(10);
			Assert.Same(board, BuildingManager.Instance.currentHud);
			var next = QuestManager.Instance.GetCurrentSideQuest();
			Assert.Contains(next.questId, Orders.Ids());
			Assert.Equal("#" + next.visualQuestID, board.detailsPanel.questIndex.text);

			world.Restart();
			Assert.DoesNotContain(order.questId, Orders.Ids());
			Assert.Equal(2, Orders.Ids().Length);
			Assert.Equal(coins + 2 * asked, ParkWorld.Amount("coins"));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		});
	}

	[Fact]
	public void DeliveringWithoutTheGoodsTakesNothingUntilTheAlternatePriceIsAccepted()
	{
		Orders.InPark(world =>
		{
			NoticeBoardWindowContent board = Orders.OpenBoard();
			var order = QuestManager.Instance.GetCurrentSideQuest();
			int coins = ParkWorld.Amount("coins"), gems = ParkWorld.Amount("gems");
			ProductAmount price = StorageManager.Instance.GetAlternateCost(order.requiredProducts);
			Assert.Equal(D.gems, price.product);

			Orders.Click(board.detailsPanel.completeQuestButton);
			Assert.Contains(order.questId, Orders.Ids());
			Assert.Equal(gems, ParkWorld.Amount("gems"));
			Assert.Equal(coins, ParkWorld.Amount("coins"));

			Ui.Click(Ui.Shown, "Yes");
			ParkWorld.Frames(2);
			Assert.DoesNotContain(order.questId, Orders.Ids());
			Assert.Equal(gems - price.amount, ParkWorld.Amount("gems"));
			Assert.Equal(coins + order.rewardProducts[0].amount, ParkWorld.Amount("coins"));
		});
	}

	[Fact]
	public void DiscardedOrderHoldsItsSlotThroughItsCooldownAcrossARestartUntilItsSpeedUpIsPaid()
	{
		Orders.InPark(world =>
		{
			NoticeBoardWindowContent board = Orders.OpenBoard();
			var order = QuestManager.Instance.GetCurrentSideQuest();
			Orders.Click(board.detailsPanel.skipButton);
			Assert.True(order.bDiscarded);
			Assert.InRange(order.discardTime - TimeManager.UtcTime, 3590, 3600);
			Assert.Equal(1, QuestManager.Instance.GetActiveSideQuestCount());
			Assert.Equal(2, Orders.Ids().Length);

			world.Restart();
			var kept = QuestManager.Instance.SideQuests.Single(q => q.questId == order.questId);
			Assert.True(kept.bDiscarded);
			Assert.Equal(order.discardTime, kept.discardTime, 0);
			Assert.Equal(1, QuestManager.Instance.GetActiveSideQuestCount());

			int gems = ParkWorld.Amount("gems");
			board = Orders.OpenBoard();
			// Nothing in the game shows the board's discarded panel (RefreshContent hides it): its speed-up is called as its button would.
			board.discardedPanel.SetData(kept);
			board.discardedPanel.speedUpButton.onClick.Invoke();
			Assert.Equal(gems - 3, ParkWorld.Amount("gems"));
			Assert.DoesNotContain(order.questId, Orders.Ids());
			Assert.Equal(2, QuestManager.Instance.GetActiveSideQuestCount());

			world.Restart();
			Assert.DoesNotContain(order.questId, Orders.Ids());
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		});
	}

	[Fact]
	public void DiscardedOrderIsDroppedAndReplacedOnceItsCooldownHasPassed()
	{
		Orders.InPark(world =>
		{
			NoticeBoardWindowContent board = Orders.OpenBoard();
			var order = QuestManager.Instance.GetCurrentSideQuest();
			Orders.Click(board.detailsPanel.skipButton);

			// The game is closed while the hour passes: the saved cooldown ended a second ago.
			string saved = (string)SerializationManager.Instance.Query("SELECT Params FROM Quests WHERE QuestId = @p0;", order.questId).Rows[0]["Params"];
			Assert.StartsWith(order.discardTime.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",", saved);
			SerializationManager.Instance.Execute("UPDATE Quests SET Params = @p0 WHERE QuestId = @p1;", Prod.Ago(1) + saved.Substring(saved.IndexOf(',')), order.questId);
			world.Restart();
			Assert.DoesNotContain(order.questId, Orders.Ids());
			Assert.Equal(2, QuestManager.Instance.GetActiveSideQuestCount());
		});
	}

	[Fact]
	public void FromLevelOneAPieOrderLeadsFromTheTakeawayCardAndTheBoardToTheKitchenAndTheBoardShowsItsVisitor()
	{
		Orders.InPark(world =>
		{
			BuildingInstance takeaway = Orders.Takeaway();
			BuildingInstance kitchen = Prod.Place(D.kitchen, 5, 1);
			StorageManager.Instance.StoreProduct(D.xp, 100);
			Progress.CloseLevelUp();

			// A served honey order makes way for a pie order; a tap on its card's pie opens the kitchen.
			TakeAwayOrderListItem card = Orders.OpenCards(takeaway)[0];
			StorageManager.Instance.StoreProduct(D.honey, 4);
			Ui.Click(card, "Deliver");
			Assert.True(ParkWorld.RunUntil(() => card.takeAwayItemData.orderData.requiredProducts[0].product == D.pie && Ui.Button(card, "Deliver").gameObject.activeInHierarchy, 100));
			var pies = card.takeAwayItemData.orderData;
			Clicks.On(card.requiredProductsList.itemList[0].Rect2D);
			Assert.IsType<ProductionHud>(BuildingManager.Instance.currentHud);
			Assert.Same(kitchen, BuildingManager.Instance.m_selectedBuilding);
			Clicks.At(new Vector2(5, 5));
			ParkWorld.Frames(30);

			// On the board, the visitor button brings the camera onto the order's visitor, and a tap on the pie opens the kitchen.
			var visitors = QuestManager.Instance.specialGuestList;
			Assert.True(ParkWorld.RunUntil(() => visitors.Count == 2 && visitors.TrueForAll(v => v.plate != null), 300), "the pie order's visitor does not come");
			NoticeBoardWindowContent board = Orders.OpenBoard();
			Vector2 middle = new Vector2(Screen.width, Screen.height) * 0.5f;
			TestActor visitor = QuestManager.Instance.GetCurrentVisitorWithQuest();
			Assert.True(Vector2.Distance(Camera.main.WorldToScreenPoint(visitor.transform.position), middle) > 50f);
			Orders.Click((Gfx2DButton)Ui.Button(board.detailsPanel, "Visitor"));
			ParkWorld.Frames(30);
			Assert.True(Vector2.Distance(Camera.main.WorldToScreenPoint(visitor.transform.position), middle) < 50f, "the camera is not on the visitor");
			Clicks.On(Ui.Button(board.forwardArrow, "Button").Rect2D); // the board opened on the other visitor's honey
			ParkWorld.Frames(30);
			Assert.Same(pies, QuestManager.Instance.GetCurrentSideQuest());
			Clicks.On(board.detailsPanel.requirementsList.itemList[0].Rect2D);
			Assert.IsType<ProductionHud>(BuildingManager.Instance.currentHud);
			Assert.Same(kitchen, BuildingManager.Instance.m_selectedBuilding);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		});
	}

	// --- Takeaway ---

	[Fact]
	public void TakeawayTappedWhileOrdersAreShutSaysItIsLockedAndOpensNothing()
	{
		using (new ParkWorld())
		{
			BuildingInstance takeaway = Orders.Takeaway();
			Clicks.OnWorld(takeaway.GetCenterPosition());
			Assert.True(Builder.Showing(MessageBox.MessageActionType.ActionLocked));
			Assert.Null(BuildingManager.Instance.currentHud);
		}
	}

	[Fact]
	public void TakeawayCardsDeliverWithTheGoodsOrForTheGemsPriceTakeTheNextOrderOnceTheVisitorLeavesAndTheScreenCloses()
	{
		Orders.InPark(world =>
		{
			BuildingInstance takeaway = Orders.Takeaway();
			Assert.False(MainGameObject.Instance.hudObject.takeawayButtonStar.gameObject.activeSelf);

			StorageManager.Instance.StoreProduct(D.honey, 4);
			ParkWorld.Frames(2);
			Assert.True(MainGameObject.Instance.hudObject.takeawayButtonStar.gameObject.activeSelf);

			TakeAwayOrderListItem[] cards = Orders.OpenCards(takeaway);
			var hud = (TakeawayHud)BuildingManager.Instance.currentHud;
			Assert.Equal(QuestManager.Instance.SideQuests.Select(q => q.questId).OrderBy(x => x), cards.Select(c => c.takeAwayItemData.orderData.questId).OrderBy(x => x));
			var order = cards[0].takeAwayItemData.orderData;
			int asked = order.requiredProducts[0].amount, coins = ParkWorld.Amount("coins"), gems = ParkWorld.Amount("gems");
			// The card shows the goods held / asked and the reward, each row in its list.
			var goodsRow = Assert.IsType<ProductListItem>(Assert.Single(cards[0].requiredProductsList.itemList));
			var rewardRow = Assert.IsType<ProductListItem>(Assert.Single(cards[0].rewardProductsList.itemList));
			Assert.Equal("4/" + asked, goodsRow.productCount.text);
			Assert.Equal((2 * asked).ToString(), rewardRow.productCount.text);
			Assert.True(cards[0].requiredProductsList.Rect2D.GetScreenRect().Contains(goodsRow.Rect2D.GetScreenRect().center), "the goods row is not in its list");
			Assert.True(cards[0].rewardProductsList.Rect2D.GetScreenRect().Contains(rewardRow.Rect2D.GetScreenRect().center), "the reward row is not in its list");

			Ui.Click(cards[0], "Deliver");
			Assert.Equal(4 - asked, ParkWorld.Amount("honey"));
			Assert.Equal(coins + 2 * asked, ParkWorld.Amount("coins"));
			Assert.DoesNotContain(order.questId, Orders.Ids());

			// The visitor takes his order and leaves; the card then shows the next order, asked without the goods.
			StorageManager.Instance.ConsumeProduct(D.honey, 4 - asked);
			Assert.True(ParkWorld.RunUntil(() => cards[0].takeAwayItemData.orderData != order && Ui.Button(cards[0], "Deliver").gameObject.activeInHierarchy, 100));
			var next = cards[0].takeAwayItemData.orderData;
			Assert.Contains(next.questId, Orders.Ids());
			ProductAmount price = StorageManager.Instance.GetAlternateCost(next.requiredProducts);
			coins = ParkWorld.Amount("coins");

			// A click on the card's honey, which nothing in the park makes, goes nowhere; Deliver without the goods asks for their
			// price in gems, and the order is kept until it is paid.
			Clicks.On(cards[0].requiredProductsList.Rect2D);
			Ui.Click(cards[0], "Deliver");
			Assert.False(next.bDiscarded);
			Assert.Contains(next.questId, Orders.Ids());
			Ui.Click(Ui.Shown, "Yes");
			ParkWorld.Frames(2);
			Assert.DoesNotContain(next.questId, Orders.Ids());
			Assert.Equal(gems - price.amount, ParkWorld.Amount("gems"));
			Assert.Equal(coins + next.rewardProducts[0].amount, ParkWorld.Amount("coins"));

			// The screen closes with its button, and with a click on the park beside the cards.
			Ui.Click(hud, "Close");
			Assert.Null(BuildingManager.Instance.currentHud);
			Assert.False(hud.gameObject.activeSelf);
			Orders.OpenCards(takeaway);
			Clicks.At(new Vector2(5, 5));
			Assert.Null(BuildingManager.Instance.currentHud);
			Assert.False(hud.gameObject.activeSelf);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		});
	}

	[Fact]
	public void TakeawaysMoveButtonBesideItsCardsClosesThemAndMovesItThenATapOpensThemAgain()
	{
		Orders.InPark(world =>
		{
			BuildingInstance takeaway = Orders.Takeaway();
			Orders.OpenCards(takeaway);
			Assert.True(Builder.Press("move"));
			Assert.Null(BuildingManager.Instance.currentHud);
			Builder.DragTo(0, 6);
			Assert.True(Builder.Press("accept"));
			Assert.Equal(new Vector3(2, 0, -4), takeaway.transform.localPosition);
			Assert.False(BuildingManager.Instance.IsMovingBuilding());
			Assert.NotEmpty(Orders.OpenCards(takeaway));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		});
	}

	[Fact]
	public void TakeawayCardDiscardedCostsItsTimeLeftInGemsToSpeedUpIsRefusedWithoutThemAndTakesANewOrderOncePaid()
	{
		Orders.InPark(world =>
		{
			TakeAwayOrderListItem card = Orders.OpenCards(Orders.Takeaway())[0];
			var order = card.takeAwayItemData.orderData;
			Ui.Click(card, "Discard");
			Assert.True(order.bDiscarded);
			Assert.Equal(1, QuestManager.Instance.GetActiveSideQuestCount());
			Assert.Same(order, card.takeAwayItemData.orderData);

			// The card shows the hour's speed-up, a gem a minute; without the gems it is refused.
			ParkWorld.Frames(2);
			Assert.Equal("60", card.speedUpCost.costValue.text);
			int gems = ParkWorld.Amount("gems");
			Ui.Click(card, "SpeedUp");
			Assert.True(Builder.Showing(MessageBox.MessageActionType.InsufficientResources));
			Ui.Click(Ui.Shown, "Ok");
			Assert.Equal(gems, ParkWorld.Amount("gems"));
			Assert.True(order.bDiscarded);

			StorageManager.Instance.StoreProduct(D.gems, 60 - gems);
			Ui.Click(card, "SpeedUp");
			Assert.Equal("60", Ui.Shown.buttonProductAmount.text); // the box asks the card's price
			Assert.Contains(order.questId, Orders.Ids());
			Ui.Click(Ui.Shown, "Yes");
			ParkWorld.Frames(2);
			Assert.Equal(0, ParkWorld.Amount("gems"));
			Assert.DoesNotContain(order.questId, Orders.Ids());
			Assert.Equal(2, QuestManager.Instance.GetActiveSideQuestCount());

			// The visitor left when his order was discarded: the card takes the new order.
			Assert.True(ParkWorld.RunUntil(() => card.takeAwayItemData.orderData != order, 100));
			var next = card.takeAwayItemData.orderData;
			Assert.Contains(next.questId, Orders.Ids());
			Assert.False(next.bDiscarded);
			Assert.False(card.speedUpCost.gameObject.activeInHierarchy); // no speed-up price on an order not discarded
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		});
	}
}
