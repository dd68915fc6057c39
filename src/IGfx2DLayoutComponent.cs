/// <summary>
/// Component that sizes and places its Gfx2DRect or the rect's children during RefreshLayout.
/// Variable-size components are updated first; IsUpdatingChildren tells the rect that the
/// children are already laid out.
/// </summary>
public interface IGfx2DLayoutComponent
{
	void UpdateSize();
	void UpdatePosition();
	bool HasVariableSize();
	bool IsUpdatingChildren();
}
