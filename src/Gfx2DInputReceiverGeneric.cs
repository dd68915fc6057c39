/*
 * Invokes one UnityEvent each for down, up, click, longPress and drag, while which types reach it
 * is still set by the inherited flags; beginDrag and endDrag invoke nothing. It returns the base
 * result, false, so manager dispatch stops after this receiver.
 */
using UnityEngine;
using UnityEngine.Events;

// Gfx2dRect with SpriteData or MeshData must be attached to this gameobject or one of its parents!
public class Gfx2DInputReceiverGeneric : Gfx2DInputReceiver 
{
	public UnityEvent onPointerDown;
	public UnityEvent onPointerUp;
	public UnityEvent onPointerClick;
	public UnityEvent onLongPress;
	public UnityEvent onDrag;
	
	public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
	{
		switch(inputType)
		{
		case Gfx2DInputTypeEnum.down:
			onPointerDown.Invoke();
			break;
		case Gfx2DInputTypeEnum.up:
			onPointerUp.Invoke();
			break;
		case Gfx2DInputTypeEnum.click:
			onPointerClick.Invoke();
			break;
		case Gfx2DInputTypeEnum.longPress:
			onLongPress.Invoke();
			break;
		case Gfx2DInputTypeEnum.drag:
			onDrag.Invoke();
			break;

			
		}

		return base.OnReceiveInput(inputChannel, canvasPosition, inputType);
	}	


}
