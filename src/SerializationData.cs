/// <summary>
/// One change of the park to save; SerializationManager.SerializeData hands it its turn to write.
/// </summary>
public abstract class SerializationData
{
    public abstract void OnSerializeData();
}
