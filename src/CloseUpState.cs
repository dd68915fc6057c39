/// <summary>
/// Steps of the building close-up camera: staying around the building, asked to leave, flying
/// back, and back at the map.
/// </summary>
public enum CloseUpState
{
    stay,
    exit,
    exiting,
    finished
}
