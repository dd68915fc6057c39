// The engine's part for the storage's upgrade: the storage asset's endless upgrade component, two levels paid in fruit,
// each giving 30 places more.
using System.Collections.Generic;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public BuildingComponentAsset_EndlessUpgrade storageUpgrade;

		/// <summary>Called after MakeBuildingData (which gives level 0 its capacity).</summary>
		void MakeStorageUpgradeData()
		{
			storage.GetSubAsset<BuildingComponentAsset_Storage>().perLevelCapacity.AddRange(new[] { 80, 110 });
			storageUpgrade = Asset<BuildingComponentAsset_EndlessUpgrade>("storage_upgrade");
			storageUpgrade.id = "storage";
			storageUpgrade.buildingAsset = storage;
			// Level 0 is where the storage starts; its entry costs nothing.
			storageUpgrade.perLevelCost = new List<Cost> { new Cost(), new Cost { mainCosts = { new ProductAmount(fruit, 10) } }, new Cost { mainCosts = { new ProductAmount(fruit, 20) } } };
			storage.componentList.Add(storageUpgrade);
		}
	}
}
