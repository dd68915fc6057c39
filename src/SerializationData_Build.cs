/// <summary>
/// A building placed (construct: its row is written and the construction counted) or taken away
/// (clear: its row is deleted; BuildingManager.RemoveBuilding counts the clear).
/// </summary>
public class SerializationData_Build : SerializationData_Building
{
    public Statistics.BuildingOpType opType;

    public SerializationData_Build(BuildingInstance _building, Statistics.BuildingOpType _opType) : base(_building)
    {
        opType = _opType;
    }

    public override void OnSerializeData()
    {
        if (opType == Statistics.BuildingOpType.clear)
        {
            SerializationManager.Instance.RemoveBuilding(LevelManager.Instance.CurrentMapId, building);
            return;
        }
        base.OnSerializeData();
        Statistics.OnEventBuilding(opType, building.buildingAsset, building.oldBuildingAsset);
    }
}
