// The engine's part: the original database that a Unity build ships in StreamingAssets, the starter park a new save
// begins with. It is written through the game's own SerializationManager in a scratch folder and then put in place.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class OriginalDatabase
	{
		/// <summary>
		/// Writes Application.streamingAssetsPath/profile.db anew: on the 8x8 map the entrance on the south edge, a road
		/// going north from it, the storage west and the farm east of the road, the drone hangar (which building needs) west
		/// of the road's start, a rock and a ruin in the south-west corner; three guests let in; the starting coins, gems, tokens
		/// and population.
		/// </summary>
		public static void Write(GameData d)
		{
			string shipped = Path.Combine(Application.streamingAssetsPath, SerializationManager.databaseFileName);
			Directory.CreateDirectory(Application.streamingAssetsPath);
			File.Delete(shipped); // else the scratch database would start as a copy of it
			string dataPath = Application.persistentDataPath;
			string scratch = Path.Combine(Path.GetTempPath(), "parkbuilder-original-" + Guid.NewGuid().ToString("N"));
			Application.SetPersistentDataPath(scratch);
			try
			{
				SerializationManager db = SerializationManager.Instance;
				db.OpenDatabase(true);
				// Positions are the footprint's south-west corner in map space: cell (row, column) starts at
				// (column - 4, row - 4). Names and component data as BuildingInstance.SetName and SaveToString make them.
				var guests = new BuildingComponent_Entrance.Helper { crowdSize = 3 };
				int id = 0;
				AddBuilding(d.entrance, d.entranceCategory, id++, 0, 3, "entrance=" + Util.EncodeJson(JsonUtility.ToJson(guests)) + "|");
				for (int row = 2; row <= 5; row++)
					AddBuilding(d.road, d.roadCategory, id++, row, 3, null);
				AddBuilding(d.storage, d.buildingCategory, id++, 3, 1, null);
				AddBuilding(d.farm, d.buildingCategory, id++, 3, 4, null);
				var drones = new BuildingComponent_Drone.Helper(); // its drones and their slots are made when it loads
				AddBuilding(d.hangar, d.buildingCategory, id++, 1, 1, "drone=" + Util.EncodeJson(JsonUtility.ToJson(drones)) + "|");
				if (d.tutorialPlot != null) AddBuilding(d.tutorialPlot, d.plotCategory, id++, 6, 5, null);
				if (d.tutorialPlot != null) AddBuilding(d.laterTutorialPlot, d.plotCategory, id++, 6, 0, null);
				AddBuilding(d.rock, d.foundCategory, id++, 0, 0, null);
				AddBuilding(d.ruin, d.foundCategory, id++, 0, 1, null);
				db.UpdateProduct(d.coins.id, 100, 0, d.coins.databaseId);
				db.UpdateProduct(d.gems.id, 10, 0, d.gems.databaseId);
				db.UpdateProduct(d.tokens.id, 3, 0, d.tokens.databaseId);
				db.UpdateProduct(d.population.id, 5, 0, d.population.databaseId);
				SqliteDatabase.Flush(true);
				File.Copy(Path.Combine(scratch, SerializationManager.databaseFileName), shipped);
			}
			finally
			{
				Application.SetPersistentDataPath(dataPath);
				Directory.Delete(scratch, true);
			}
		}

		static void AddBuilding(BuildingAsset asset, BuildingCategory category, int id, int row, int column, string compData)
		{
			SerializationManager.Instance.Execute(
				"INSERT INTO Buildings (MapId, Id, DatabaseId, Name, AssetId, CategId, PosX, PosY, Rotation, CompData, StateId) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10);",
				GameSetup.MapId, id, asset.databaseId, asset.id + "_" + id, asset.id, category.id, column - 4, row - 4, 0, compData, "normal");
		}
	}
}
