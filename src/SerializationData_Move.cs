/// <summary>
/// A building moved or turned: its row is written again with the new position and rotation.
/// </summary>
public class SerializationData_Move : SerializationData_Building
{
    public SerializationData_Move(BuildingInstance _building) : base(_building)
    {
    }
}
