/*
 * Gives a storage building its level-based capacity and sell prices. On creation it joins
 * StorageManager's storage list and becomes BuildingManager's storage, so a later storage replaces
 * it there. Taps focus on it and open the HUD's storage window.
 */
using System.Collections.Generic;

using UnityEngine;

public class BuildingComponent_Storage : BuildingComponent {
	public override string GetComponentName() {
		return "storage";
	}

	public int capacity {
		get {
			BuildingComponentAsset_Storage asset_Storage = asset as BuildingComponentAsset_Storage;
			// The building level indexes perLevelCapacity directly.
			return asset_Storage.perLevelCapacity[buildingInstance.GetBuildingLevel()];
		}
	}

	/// <summary>
	/// Returns the capacity gained at the next level, or 0 at the last listed level. With
	/// capacities [50, 80, 120], level 1 gives 40 and level 2 gives 0.
	/// </summary>
	public int GetCapacityIncrement() {
		BuildingComponentAsset_Storage asset_Storage = asset as BuildingComponentAsset_Storage;
		int currentCapacity = capacity;
		int nextCapcacity = buildingInstance.GetBuildingLevel() + 1 < asset_Storage.perLevelCapacity.Count
			                    ? asset_Storage.perLevelCapacity[buildingInstance.GetBuildingLevel() + 1]
			                    : currentCapacity;
		return nextCapcacity - currentCapacity;
	}

	public override void OnCreate(BuildingComponentAsset _asset) {
		base.OnCreate(_asset);
		if (StorageManager.Instance != null) {
			StorageManager.Instance.storageBuildingList.Add(this);
		}

		if (BuildingManager.Instance != null) {
			BuildingManager.Instance.storage = this;
		}
	}

	/// <summary>
	/// Scales each base reward by the product's own multiplier when listed, matched by reference,
	/// else by the default. Mathf.RoundToInt rounds halves to even, so an amount of 7 at 1.5 gives
	/// 10.
	/// </summary>
	public List<ProductAmount> GetSellList(ProductAsset product) {
		List<ProductAmount> assetBaseReward = new List<ProductAmount>();

		BuildingComponentAsset_Storage asset_Storage = asset as BuildingComponentAsset_Storage;
		QuestAsset.LevelValue levelValue = asset_Storage.defaultSellMultiplier;
		float defaultSellMultiplier = levelValue.GetValueF();

		foreach (ProductAmount prodAmount in product.baseReward) {
			BuildingComponentAsset_Storage.ItemSellData customSellMultiplierData =
				asset_Storage.sellMultiplierList.Find(x => ReferenceEquals(x.product, prodAmount.product));
			float sellMultiplier = customSellMultiplierData == null ? defaultSellMultiplier : customSellMultiplierData.sellMultiplier.GetValueF();
			assetBaseReward.Add(new ProductAmount(prodAmount.product, Mathf.RoundToInt(sellMultiplier * prodAmount.amount)));
		}
		return assetBaseReward;
	}

	/// <summary>
	/// Returns false without focusing when there is no main object or HUD.
	/// </summary>
	public override bool ProcessTap() {
		if (MainGameObject.Instance && MainGameObject.Instance.hudObject) {
			BuildingManager.Instance.FocusOnBuilding(buildingInstance);
			MainGameObject.Instance.hudObject.OnOpenStorageWindow();
			return true;
		}
		else {
			return false;
		}
	}
}
