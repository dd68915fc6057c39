/// <summary>
/// Quarter-turn rotation applied to a building or to a terrain and mask sprite, clockwise seen from
/// above; the value is the number of quarter turns.
/// </summary>
public enum BlendModeFlags
{
    rotate0 = 0,
    rotate90 = 1,
    rotate180 = 2,
    rotate270 = 3
}
