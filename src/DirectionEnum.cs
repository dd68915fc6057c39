/// <summary>
/// Map direction between two cells: north is one row up, east one column up.
/// </summary>
public enum DirectionEnum
{
    none,
    north,
    east,
    south,
    west
}
