/*
 * Spawns an actor from the asset's list on the road cell closest to the building, and does nothing
 * when there is no such cell.
 */
using System;

using UnityEngine;

public class BuildingComponent_Spawner : BuildingComponent {
	public override void SpecificFunction(int iParam, Type componentType) {
		BuildingComponentAsset_Spawner assetSpawner = asset as BuildingComponentAsset_Spawner;
		// iParam is clamped and then matched against actorId, not used as an index. With three
		// actors, a request of 7 becomes 2 and spawns only if some entry has actorId 2.
		iParam = Mathf.Clamp(iParam, 0, assetSpawner.actorList.Count - 1);
		int spawnCell = LevelManager.Instance.townMap.GetClosestRoadCell(buildingInstance.transform.localPosition);

		if (spawnCell < 0) {
			return;
		}

		Vector3 spawnPos = LevelManager.Instance.townMap.GetCellCoord(spawnCell);
		BuildingComponentAsset_Spawner.ActorData actorData = assetSpawner.actorList.Find(x => x.actorId == iParam);

		if (actorData != null) {
			Actor actor = Instantiate(actorData.actor, spawnPos, Quaternion.identity,
			                          LevelManager.Instance.townMap.navMeshGenerator.transform);
			spawnPos.y += 0.1f;
			actor.SetPosition(spawnPos);
		}
	}
}
