using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The park entrance: counts the guests it lets in, so as many are placed in the park on the next
/// load, and keeps the coins guests insert at the barrier until a tap collects them.
/// </summary>
public class BuildingComponent_Entrance : BuildingComponent
{
	[System.Serializable]
	public class Helper
	{
		public int crowdSize;
		public int coins;
	}

	public Helper data = new Helper();

	BuildingComponentAsset_Entrance entranceAsset { get { return asset as BuildingComponentAsset_Entrance; } }

	public override string GetComponentName()
	{
		return "entrance";
	}

	public override string SaveToString()
	{
		return Util.EncodeJson(JsonUtility.ToJson(data));
	}

	public override void LoadFromString(string strVal)
	{
		JsonUtility.FromJsonOverwrite(Util.DecodeJson(strVal), data);
	}

	public override void AfterLoad()
	{
		base.AfterLoad();
		UpdatePlate();
	}

	/// <summary>
	/// The park never holds more guests than its population.
	/// </summary>
	public void OnSpawnGuests(int nGuests)
	{
		data.crowdSize = Mathf.Min(data.crowdSize + nGuests, CharacterManager.Instance.GetCrowdCap());
		SaveBuilding();
	}

	public void OnInsertCoin()
	{
		data.coins++;
		UpdatePlate();
		SaveBuilding();
	}

	/// <summary>
	/// Collects the coins once there are at least minCollectAmount of them.
	/// </summary>
	public override bool ProcessTap()
	{
		if (data.coins < entranceAsset.minCollectAmount || entranceAsset.coinProduct == null)
		{
			return base.ProcessTap();
		}

		ProductAmount coins = new ProductAmount(entranceAsset.coinProduct, data.coins);
		StorageManager.Instance.StoreProduct(coins);
		data.coins = 0;
		buildingInstance.model.ShowIcon(false);
		SaveBuilding();
		StartCoroutine(DisplayHudItems(new List<ProductAmount>() { coins }));
		return true;
	}

	/// <summary>
	/// Shows the coins on the plate once they can be collected.
	/// </summary>
	private void UpdatePlate()
	{
		if (data.coins > 0 && data.coins >= entranceAsset.minCollectAmount)
		{
			buildingInstance.model.ShowIcon(true);
			buildingInstance.model.SetIcon(entranceAsset.plateBkg, entranceAsset.plateIcon);
		}
	}
}
