/// <summary>
/// Saves a building's row of the current map: position, rotation, state and component data.
/// </summary>
public class SerializationData_Building : SerializationData
{
    public BuildingInstance building;

    public SerializationData_Building(BuildingInstance _building)
    {
        building = _building;
    }

    public override void OnSerializeData()
    {
        SerializationManager.Instance.UpdateBuilding(LevelManager.Instance.CurrentMapId, building);
    }
}
