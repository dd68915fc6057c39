/// <summary>
/// Index of a railroad's link in its neighbours array: north, south, west, east.
/// </summary>
public enum NeighbourEnum
{
    Top = 0,
    Down = 1,
    Left = 2,
    Right = 3
}
