/// <summary>
/// A list control that owns Gfx2DListItems (Gfx2DListCtrl, Gfx2DListCtrlLite).
/// </summary>
public interface IGfx2DList
{
}
