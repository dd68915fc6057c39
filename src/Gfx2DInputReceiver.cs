/*
 * Receiver whose RegisteredForEvent answers from seven inspector flags, one per event type; an
 * unflagged type is left out of the manager's hit-test lists, though a captor or preferred
 * receiver still gets it.
 */
using UnityEngine;

[RequireComponent (typeof (Gfx2DRect))]
public class Gfx2DInputReceiver : Gfx2DInputReceiverBase 
{
	public bool	pointerDown = false;
	public bool pointerUp = false;
	public bool pointerClick = false;
	public bool longPress = false;

	public bool beginDrag = false;
	public bool drag = false;
	public bool endDrag = false;
	
	public override bool RegisteredForEvent( Gfx2DInputTypeEnum inputType )
	{
		switch(inputType)
		{

		case Gfx2DInputTypeEnum.down: return pointerDown;
		case Gfx2DInputTypeEnum.up: return pointerUp;
		case Gfx2DInputTypeEnum.click: return pointerClick;
		case Gfx2DInputTypeEnum.longPress: return longPress;

		case Gfx2DInputTypeEnum.beginDrag: return beginDrag;
		case Gfx2DInputTypeEnum.drag: return drag;
		case Gfx2DInputTypeEnum.endDrag: return endDrag;

		}
		return false;
	}
	
}
