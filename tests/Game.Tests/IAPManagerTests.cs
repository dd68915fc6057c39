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
		iapObject.SetActive(false);
		var manager = iapObject.AddComponent<IAPManager>();
		manager.iapCatalog = ScriptableObject.CreateInstance<IAPProductCatalog>();
		manager.m_user = iapObject.AddComponent<IAPManagerUser>();
		iapObject.SetActive(true);
		string bought = null;
		int errorCode = -1;
		manager.m_user.onBuyProduct.AddListener((productId, gameData, errorDescr, code) => { bought = productId; errorCode = code; });

		iapObject.SendMessage("BuyProductCallback", "{\"szProductId\":\"gems_small\",\"szGameSpecificData\":\"{}\",\"errorCode\":3}");
		Assert.Null(bought);
		FrameDriver.RunFrame();
		Assert.Equal("gems_small", bought);
		Assert.Equal(3, errorCode);
	}
}
