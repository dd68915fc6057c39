/*
 * Drags a content rect inside a mask rect, clamping it so that content larger than the mask never
 * leaves a gap. Smaller content is pinned to the mask's left and top edges. A down input captures
 * the input and an up or cancelDrag releases it. Each drag delta updates two stored offsets, and
 * OnUpdateLayout turns them into a content position before refreshing the content. Both offsets
 * reset to zero on enable.
 */
using UnityEngine;

public class Gfx2DScrollComponent : Gfx2DInputReceiverBase {
	public Gfx2DRect maskRect = null;
	public Gfx2DRect contentRect = null;
	
	/// <summary>
	/// Distances scrolled from the left edge and from the top edge, each kept within 0 to the
	/// content size minus the mask size.
	/// </summary>
	float horizontalOffset;
	float verticalOffset;
	
	
	// Use this for initialization
	protected override void OnEnable () {
		base.OnEnable();
		
		horizontalOffset = verticalOffset = 0.0f;
		OnUpdateLayout();
	}
	/// <summary>
	/// Accepts every input type. Base handling still runs after the switch in OnReceiveInput and
	/// supplies its return value.
	/// </summary>
	public override bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
	{
		return true;
	}
	public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
	{
		switch (inputType) {
			case Gfx2DInputTypeEnum.down:
				Gfx2DInputManager.CaptureInput(this, this);
				break;
			case Gfx2DInputTypeEnum.cancelDrag:
				Gfx2DInputManager.ReleaseInput(this, this);
				break;
			case Gfx2DInputTypeEnum.up:
				Gfx2DInputManager.ReleaseInput(this, this);
				break;
			case Gfx2DInputTypeEnum.click:
				break;
			case Gfx2DInputTypeEnum.longPress:
				break;
			case Gfx2DInputTypeEnum.beginDrag:
				break;
			case Gfx2DInputTypeEnum.drag:
				OnScroll(inputChannel.delta);
				break;
			case Gfx2DInputTypeEnum.endDrag:
				break;
		}
		return base.OnReceiveInput(inputChannel, canvasPosition, inputType);
	}
	public virtual void OnScroll(Vector2 delta)
	{
		verticalOffset += delta.y;
		// Dragging left (negative delta.x) raises horizontalOffset and moves the content left;
		// dragging up raises verticalOffset and moves the content up.
		horizontalOffset -= delta.x;
		OnUpdateLayout();
	}
	
	public void OnUpdateLayout()
	{
		// Order matters: the horizontal pass may also overwrite the y position, which the vertical
		// pass then replaces while keeping x.
		UpdateLayoutHorizontal();
		UpdateLayoutVertical();

		contentRect.RefreshLayout(false);
	}
	
	protected void UpdateLayoutHorizontal()
	{
		// Content narrower than the mask is pinned to the mask's left edge and cannot scroll.
		if (contentRect.size.x <= maskRect.size.x) {
			contentRect.position = new Vector2(maskRect.position.x - maskRect.size.x * maskRect.pivot.x + contentRect.size.x * contentRect.pivot.x, contentRect.position.y);
			horizontalOffset = 0;
			return;
		}
		
		float reflectedContentOffset = horizontalOffset;
		
		if (contentRect.size.x > maskRect.size.x) {
			// Example: with a mask 100 wide, content 300 wide and an offset of 250, the offset
			// clamps to 200. The content's left edge then sits 200 left of the mask's, and its
			// right edge meets the mask's right edge.
			if (reflectedContentOffset < 0) {
				reflectedContentOffset = 0;
				horizontalOffset = 0;
			}
			else if (reflectedContentOffset + maskRect.size.x > contentRect.size.x) {
				reflectedContentOffset = contentRect.size.x - maskRect.size.x;
			}
			horizontalOffset = reflectedContentOffset;
			reflectedContentOffset = -reflectedContentOffset;
		} else {
			reflectedContentOffset = 0;
			horizontalOffset = reflectedContentOffset;
		}
		
		Vector2 tempPos = new Vector2(maskRect.position.x - maskRect.size.x * maskRect.pivot.x, maskRect.position.y - maskRect.size.y * maskRect.pivot.y);
		tempPos.x += reflectedContentOffset;
		
		contentRect.position = new Vector2(tempPos.x + contentRect.size.x * contentRect.pivot.x, tempPos.y + contentRect.size.y * contentRect.pivot.y);
	}
	
	protected virtual void UpdateLayoutVertical()
	{
		// Content no taller than the mask ends up with its top edge on the mask's top edge: a mask
		// 100 tall and content 60 tall leave a gap of 40 above the mask's bottom.
		if (contentRect.size.y <= maskRect.size.y) {
			float t = maskRect.size.y - contentRect.size.y;
			
			// Short content gets a position built from the mask's bottom edge plus the gap, placed
			// through the content's pivot.
			contentRect.position = new Vector2(contentRect.position.x, maskRect.position.y - maskRect.size.y * maskRect.pivot.y + t + contentRect.size.y * contentRect.pivot.y);
			verticalOffset = 0;
			return;
		}
		
		float reflectedContentOffset = verticalOffset;
		
		if (contentRect.size.y > maskRect.size.y) {
			if (reflectedContentOffset < 0) {
				reflectedContentOffset = 0;
				verticalOffset = 0;
			}
			else if (reflectedContentOffset + maskRect.size.y > contentRect.size.y) {
				reflectedContentOffset = contentRect.size.y - maskRect.size.y;
			}
			verticalOffset = reflectedContentOffset;
			// The offset counts down from the top. With a mask 100 tall and content 300 tall,
			// offset 0 puts the content's bottom 200 below the mask's bottom so their tops meet,
			// and offset 200 aligns their bottoms.
			reflectedContentOffset = contentRect.size.y - maskRect.size.y - reflectedContentOffset;
			reflectedContentOffset = -reflectedContentOffset;
		} else {
			reflectedContentOffset = maskRect.size.y - contentRect.size.y;
			verticalOffset = 0;
		}
		
		Vector2 tempPos = new Vector2(maskRect.position.x - maskRect.size.x * maskRect.pivot.x, maskRect.position.y - maskRect.size.y * maskRect.pivot.y);
		tempPos.y += reflectedContentOffset;
		
		contentRect.position = new Vector2(contentRect.position.x, tempPos.y + contentRect.size.y * contentRect.pivot.y);
	}
}
