/// <summary>
/// Adds nothing to Gfx2DButtonFast and inherits all of its behavior unchanged.
/// </summary>
public class Gfx2DButton : Gfx2DButtonFast
{
}
