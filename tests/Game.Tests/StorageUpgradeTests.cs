using System.Linq;
using Host;
using Xunit;

/// <summary>The storage window opened by tapping the storage, and its upgrade button.</summary>
static class StorageUpgrade
{
	/// <summary>Clicks the storage on the map: its window opens.</summary>
	public static StorageWindowContent Open()
	{
		Clicks.OnWorld(BuildingManager.Instance.buildingList.First(b => b.buildingAsset.id == "storage").GetCenterPosition());
		Ui.Clips();
		return (StorageWindowContent)Ui.Window.GetContent();
	}

	public static void Press(StorageWindowContent window) { Ui.Click(window, "Upgrade"); }

	public static int Fruit { get { return StorageManager.Instance.GetStorageItemAmount(GameSetup.data.fruit); } }
	public static int Gems { get { return StorageManager.Instance.GetStorageItemAmount(GameSetup.data.gems); } }
	public static int Capacity { get { return StorageManager.Instance.GetTotalStorageSpace(); } }
}

public class StorageUpgradeTests
{
	// --- The job ---

	[Fact]
	public void StorageWindowListsWhatIsStoredAndItsUpgradePaysTheGoodsAndRaisesTheCapacityKeptAfterARestart()
	{
		using (var world = new ParkWorld())
		{
			StorageManager.Instance.StoreProduct(GameSetup.data.fruit, 12);
			StorageWindowContent window = StorageUpgrade.Open();
			Assert.Contains("fruit 12", Ui.Rows(window.productList.itemList));
			// The first level holds 50.
			Assert.Equal("Capacity: " + StorageManager.Instance.GetStoredAmount() + " / 50", window.capacityText.text);
			Assert.Equal(50, StorageUpgrade.Capacity);
			Assert.True(window.upgradeButton.activeSelf);
			StorageUpgrade.Press(window);
			// All ten fruit the upgrade costs are held, so no box asks for more: 12 - 10 leaves 2.
			Assert.Null(Ui.Shown);
			Assert.Equal(2, StorageUpgrade.Fruit);
			Assert.Equal(80, StorageUpgrade.Capacity);
			Assert.Equal("Capacity: " + StorageManager.Instance.GetStoredAmount() + " / 80", window.capacityText.text);

			// The new capacity must survive a save and reload.
			world.Restart();
			Assert.Equal(80, StorageUpgrade.Capacity);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void ClickingAStoredGoodOffersItForSaleUpToTheStockAndSellingPaysItsCoinsKeptAfterARestart()
	{
		using (var world = new ParkWorld())
		{
			StorageManager.Instance.StoreProduct(GameSetup.data.honey, 3);
			StorageWindowContent window = StorageUpgrade.Open();
			Clicks.On(window.productList.itemList.First(i => ((ProductAmountListItemData)i.data).product == GameSetup.data.honey).Rect2D);
			SellPopup popup = window.sellPopup;
			Assert.True(popup.gameObject.activeSelf);
			// Honey starts at one piece for 2 coins.
			Assert.Equal(("honey", "x1", "2"), (popup.productName.text, popup.productAmount.text, popup.cost.text));
			// More stops at the 3 stored.
			for (int i = 0; i < 3; i++) Clicks.On(Ui.Button(popup, "More").Rect2D);
			Assert.Equal(("x3", "6"), (popup.productAmount.text, popup.cost.text));
			Clicks.On(Ui.Button(popup, "Sell").Rect2D);
			Assert.False(popup.gameObject.activeSelf);
			// Three honey at 2 coins each: 100 + 6 = 106.
			Assert.Equal((0, 106), (ParkWorld.Amount("honey"), ParkWorld.Amount("coins")));

			world.Restart();
			Assert.Equal((0, 106), (ParkWorld.Amount("honey"), ParkWorld.Amount("coins")));

			// The farm's fruit sells too, for the coin a piece its popup shows.
			StorageManager.Instance.StoreProduct(GameSetup.data.fruit, 4);
			window = StorageUpgrade.Open();
			// The honey is sold out, so the fruit is now the first row.
			Clicks.On(window.productList.itemList[0].Rect2D);
			Assert.Equal(("fruit", "x2", "2"), (window.sellPopup.productName.text, window.sellPopup.productAmount.text, window.sellPopup.cost.text));
			Clicks.On(Ui.Button(window.sellPopup, "Sell").Rect2D);
			// Two fruit sold for 2 coins leaves 2 of the 4 and makes 106 + 2 = 108.
			Assert.Equal((2, 108), (ParkWorld.Amount("fruit"), ParkWorld.Amount("coins")));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	// --- The rules it rests on ---

	[Fact]
	public void MissingGoodsAreOfferedForGemsAndYesPaysTheGemsAndTheGoodsHeldThenUpgrades()
	{
		using (new ParkWorld())
		{
			StorageManager.Instance.StoreProduct(GameSetup.data.fruit, 4);
			StorageUpgrade.Press(StorageUpgrade.Open());
			MessageBoxContent box = Ui.Shown;
			// Only 4 of the 10 fruit are held, so the box offers the rest instead of upgrading.
			Assert.Equal("RequiredProducts", box.titleText.text);
			Assert.Equal(50, StorageUpgrade.Capacity);
			Ui.Click(box, "Yes");
			// 6 fruit missing at a gem each.
			Assert.Equal(4, StorageUpgrade.Gems);
			Assert.Equal(0, StorageUpgrade.Fruit);
			Assert.Equal(80, StorageUpgrade.Capacity);
			Assert.Null(Ui.Shown);
		}
	}

	[Fact]
	public void NoToBuyingTheMissingGoodsLeavesEverythingAlone()
	{
		using (new ParkWorld())
		{
			StorageManager.Instance.StoreProduct(GameSetup.data.fruit, 4);
			StorageUpgrade.Press(StorageUpgrade.Open());
			Ui.Click(Ui.Shown, "No");
			Assert.Equal((4, 10, 50), (StorageUpgrade.Fruit, StorageUpgrade.Gems, StorageUpgrade.Capacity));
		}
	}

	[Fact]
	public void GemsSpentWhileTheOfferIsOpenMakeYesTakeNothingAndLeaveTheLevel()
	{
		using (new ParkWorld())
		{
			StorageManager.Instance.StoreProduct(GameSetup.data.fruit, 4);
			StorageUpgrade.Press(StorageUpgrade.Open());
			MessageBoxContent offer = Ui.Shown;
			// Five gems are now fewer than the 6 that the missing fruit cost.
			StorageManager.Instance.SetAmountTo(GameSetup.data.gems, 5);
			Ui.Click(offer, "Yes");
			// Yes rechecks the gems when clicked, so nothing is taken and the level stays.
			Assert.Equal((4, 5, 50), (StorageUpgrade.Fruit, StorageUpgrade.Gems, StorageUpgrade.Capacity));
		}
	}

	[Fact]
	public void TooFewGemsForTheMissingGoodsIsRefusedWithoutAnOffer()
	{
		using (new ParkWorld())
		{
			StorageManager.Instance.StoreProduct(GameSetup.data.fruit, 4);
			StorageManager.Instance.SetAmountTo(GameSetup.data.gems, 5);
			StorageUpgrade.Press(StorageUpgrade.Open());
			MessageBoxContent box = Ui.Shown;
			// With 5 gems and 6 needed, there is no offer at all.
			Assert.Equal("InsufficientResources", box.titleText.text);
			Ui.Click(box, "Ok");
			Assert.Equal((4, 5, 50), (StorageUpgrade.Fruit, StorageUpgrade.Gems, StorageUpgrade.Capacity));
		}
	}

	[Fact]
	public void TheLastLevelHidesTheUpgradeButtonAndRefusesAnotherUpgrade()
	{
		using (new ParkWorld())
		{
			StorageManager.Instance.StoreProduct(GameSetup.data.fruit, 30);
			StorageWindowContent window = StorageUpgrade.Open();
			// The first upgrade takes 10 of the 30 fruit, leaving 20.
			StorageUpgrade.Press(window);
			Assert.True(window.upgradeButton.activeSelf);
			// The second upgrade costs the remaining 20 and reaches 110, the last level.
			StorageUpgrade.Press(window);
			Assert.Equal((0, 110), (StorageUpgrade.Fruit, StorageUpgrade.Capacity));
			Assert.False(window.upgradeButton.activeSelf);

			BuildingManager.Instance.OnEndlessUpgrade(); // directly: no click reaches it, the last level hides its only button
			Assert.Equal("Can not upgrade", Ui.Shown.messageText.text);
			Assert.Equal(110, StorageUpgrade.Capacity);
		}
	}
}
