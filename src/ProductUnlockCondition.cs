using UnityEngine;

/// <summary>
/// One way a product unlocks: at a player level, or at a cook level of a shop.
/// </summary>
[System.Serializable]
public class ProductUnlockCondition
{
	public enum UnlockCondition
	{
		Park_Level,
		Character_Level,
		Cook_Level,
	}

	public UnlockCondition unlockCondition;
	[Tooltip("Shop whose cook level unlocks the product (Cook_Level only)")]
	public BuildingAsset building;
	public int level;

	/// <summary>
	/// Park and character levels are the player's level, passed as currentLevel. A cook level is
	/// met when any placed shop built from building has reached it.
	/// </summary>
	public bool IsLocked(ProductAsset product, int currentLevel)
	{
		switch (unlockCondition)
		{
			case UnlockCondition.Cook_Level:
				if (BuildingManager.Instance != null)
				{
					foreach (BuildingInstance shop in BuildingManager.Instance.ShopBuildings)
					{
						BuildingComponent_ProdAdvanced prodAdvanced = shop.GetComponent<BuildingComponent_ProdAdvanced>();
						if (prodAdvanced != null && shop.buildingAsset.baseBuildingAsset == building && prodAdvanced.GetCurrentCookLevel() >= level)
						{
							return false;
						}
					}
				}
				return true;
			default:
				return currentLevel < level;
		}
	}
}
