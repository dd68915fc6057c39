/*
 * Passes the new instance to the base building data and serializes through the base first. It then
 * reports the base's building asset and the old instance's asset to Statistics.OnEventBuild.
 */
using UnityEngine;

public class SerializationData_Upgrade : SerializationData_Building
{
	public BuildingInstance oldBuildingInstance;

	public SerializationData_Upgrade(BuildingInstance _oldBuildingInst, BuildingInstance _newBuildingInst) : base(_newBuildingInst)
	{
		oldBuildingInstance = _oldBuildingInst;
	}

	public override void OnSerializeData ()
	{
		base.OnSerializeData ();

		Statistics.OnEventBuild(building.buildingAsset, oldBuildingInstance.buildingAsset);
	}
}
