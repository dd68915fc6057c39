using System.Linq;
using Host;
using Xunit;

/// <summary>The storage window opened by tapping the storage, and its upgrade button; the message box it may show.</summary>
static class StorageUpgrade
{
	public static StorageWindowContent Open()
	{
		BuildingManager.Instance.TapOnBuilding(BuildingManager.Instance.buildingList.First(b => b.buildingAsset.id == "storage"));
		Ui.Clips();
		return (StorageWindowContent)Ui.Window.GetContent();
	}

	public static void Press(StorageWindowContent window) { Ui.Button(window, "Upgrade").OnPressButton(); }

	/// <summary>The message box's shown content (its preset is named for the kind of message), or null when none is up.</summary>
	public static MessageBoxContent Box()
	{
		return Ui.Box.gameObject.activeSelf ? Ui.Box.GetComponentsInChildren<MessageBoxContent>().Single() : null;
	}

	public static int Fruit { get { return StorageManager.Instance.GetStorageItemAmount(GameSetup.data.fruit); } }
	public static int Gems { get { return StorageManager.Instance.GetStorageItemAmount(GameSetup.data.gems); } }
	public static int Capacity { get { return StorageManager.Instance.GetTotalStorageSpace(); } }
}

public class StorageUpgradeTests
{
	// --- The job ---

	[Fact]
	public void StorageUpgradeFromItsWindowPaysTheGoodsAndRaisesTheCapacityWhichIsKeptAfterARestart()
	{
		using (var world = new ParkWorld())
		{
			StorageManager.Instance.StoreProduct(GameSetup.data.fruit, 12);
			StorageWindowContent window = StorageUpgrade.Open();
			Assert.Equal(50, StorageUpgrade.Capacity);
			Assert.True(window.upgradeButton.activeSelf);
			StorageUpgrade.Press(window);
			Assert.Null(StorageUpgrade.Box());
			Assert.Equal(2, StorageUpgrade.Fruit);
			Assert.Equal(80, StorageUpgrade.Capacity);
			Assert.Equal("Capacity: " + StorageManager.Instance.GetStoredAmount() + " / 80", window.capacityText.text);

			world.Restart();
			Assert.Equal(80, StorageUpgrade.Capacity);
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
			MessageBoxContent box = StorageUpgrade.Box();
			Assert.Equal("RequiredProducts", box.titleText.text);
			Assert.Equal(50, StorageUpgrade.Capacity);
			Ui.Button(box, "Yes").OnPressButton();
			// 6 fruit missing at a gem each.
			Assert.Equal(4, StorageUpgrade.Gems);
			Assert.Equal(0, StorageUpgrade.Fruit);
			Assert.Equal(80, StorageUpgrade.Capacity);
			Assert.Null(StorageUpgrade.Box());
		}
	}

	[Fact]
	public void NoToBuyingTheMissingGoodsLeavesEverythingAlone()
	{
		using (new ParkWorld())
		{
			StorageManager.Instance.StoreProduct(GameSetup.data.fruit, 4);
			StorageUpgrade.Press(StorageUpgrade.Open());
			Ui.Button(StorageUpgrade.Box(), "No").OnPressButton();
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
			MessageBoxContent offer = StorageUpgrade.Box();
			StorageManager.Instance.SetAmountTo(GameSetup.data.gems, 5);
			Ui.Button(offer, "Yes").OnPressButton();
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
			MessageBoxContent box = StorageUpgrade.Box();
			Assert.Equal("InsufficientResources", box.titleText.text);
			Ui.Button(box, "Ok").OnPressButton();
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
			StorageUpgrade.Press(window);
			Assert.True(window.upgradeButton.activeSelf);
			StorageUpgrade.Press(window);
			Assert.Equal((0, 110), (StorageUpgrade.Fruit, StorageUpgrade.Capacity));
			Assert.False(window.upgradeButton.activeSelf);

			BuildingManager.Instance.OnEndlessUpgrade();
			Assert.Equal("Can not upgrade", StorageUpgrade.Box().messageText.text);
			Assert.Equal(110, StorageUpgrade.Capacity);
		}
	}
}
