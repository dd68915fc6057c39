using GaltanoIAP;
using Host;
using JalmeRex;
using UnityEngine;
using Xunit;

public class IAPManagerTests
{
	[Fact]
	public void StoreMessageReachesTheUserOnTheNextFrame()
	{
		FrameDriver.Reset();
		var iapObject = new GameObject("[GaltanoIAPManager]");
		// The object stays inactive until catalog and user are set, since Unity runs the
		// components' Awake only when it becomes active.
		iapObject.SetActive(false);
		var manager = iapObject.AddComponent<IAPManager>();
		manager.iapCatalog = ScriptableObject.CreateInstance<IAPProductCatalog>();
		manager.m_user = iapObject.AddComponent<IAPManagerUser>();
		iapObject.SetActive(true);
		string bought = null;
		int errorCode = -1;
		manager.m_user.onBuyProduct.AddListener((productId, gameData, errorDescr, code) => { bought = productId; errorCode = code; });

		// The callback arrives by message name with a JSON payload, as from the native side.
		iapObject.SendMessage("BuyProductCallback", "{\"szProductId\":\"gems_small\",\"szGameSpecificData\":\"{}\",\"errorCode\":3}");
		// The answer is queued, not raised during the call.
		Assert.Null(bought);
		FrameDriver.RunFrame();
		Assert.Equal("gems_small", bought);
		Assert.Equal(3, errorCode);
	}

	[Fact]
	public void ShopBuyButtonGetsTheStoresUnpaidAnswerAndGrantsNothingACancelledPurchaseToo()
	{
		using (new ParkWorld())
		{
			int tokens = ParkWorld.Amount("tokens"), gems = ParkWorld.Amount("gems");
			// No click reaches the settings' debug layer (its button is hidden on each open): its test-window call opens the shop.
			Ui.OpenSettings().OnTestWindow();
			Ui.Clips();
			var shop = Assert.IsType<IAPShopWindowContent>(Ui.Window.GetContent());
			Ui.Click(shop, "Buy");
			// The logged line lists the product, the game data, the error text and the code. With
			// no answer set, the store replies code 3.
			Assert.Contains(Debug.loggedLines, l => l.StartsWith("CBR OnBuyProduct com.example.app.silver | {") && l.EndsWith("| Billing unavailable | 3"));

			GaltanoIAPNative.AnswerNextPurchase(GaltanoIAPNative.UserCanceled, "User canceled");
			Ui.Click(shop, "Buy");
			Assert.Contains(Debug.loggedLines, l => l.EndsWith("| User canceled | 1"));
			// Neither a failed nor a cancelled purchase changes tokens or gems.
			Assert.Equal((tokens, gems), (ParkWorld.Amount("tokens"), ParkWorld.Amount("gems")));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}
}
