/// <summary>
/// Map layer a building occupies: regular buildings and roads share the cell's main object, while
/// expansions (railroads) sit in a second layer over it.
/// </summary>
public enum BuildingLayer
{
    regular,
    expansion
}
