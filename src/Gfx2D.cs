/// <summary>
/// Input event kinds with none as zero, plus a single-method interface for layout refresh.
/// </summary>
public enum Gfx2DInputTypeEnum {
	none         = 0,
	down         = 1,
	up           = 2,
	click        = 3,
	longPress    = 4,
	beginDrag    = 5,
	drag         = 6,
	endDrag      = 7,
	cancelDrag	 = 8
}

public interface IGfx2DRectListener{
	void OnRefreshLayout();
}
