/// <summary>
/// A building component whose running action can be finished at once for a price.
/// </summary>
public interface IBuildingComponent_SpeedUp
{
    void OnSpeedUp();
}
