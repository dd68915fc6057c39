using UnityEngine;
using UnityEngine.Events;

// Gfx2dRect with SpriteData or MeshData must be attached to this gameobject or one of its parents!
public class Gfx2DInputReceiverClick : Gfx2DInputReceiverBase 
{
	public UnityEvent onPointerClick	= new UnityEvent();
	
	/// <summary>
	/// Down and up are accepted so this receiver is hit-tested for them, though only click invokes
	/// the event.
	/// </summary>
	public override bool RegisteredForEvent( Gfx2DInputTypeEnum inputType )
	{
		switch(inputType)
		{

		case Gfx2DInputTypeEnum.down: return true;
		case Gfx2DInputTypeEnum.up: return true;
		case Gfx2DInputTypeEnum.click: return true;
		}
		return false;
	}
	
	public override bool OnReceiveInput( Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType )
	{
		switch(inputType)
		{
		case Gfx2DInputTypeEnum.click:
			onPointerClick.Invoke();
			break;
		}

		return base.OnReceiveInput(inputChannel, canvasPosition, inputType);
	}	
	
}
