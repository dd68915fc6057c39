/*
 * Routes each 2D input type to a handler that only writes a debug log, after checking
 * IsOperationValid. The base IsOperationValid always returns false, so no handler runs unless a
 * subclass overrides it. Pointer-down, drag and IsOperationValid are the virtual members.
 */
using UnityEngine;

public class SwipeHandler: Gfx2DInputReceiverGeneric
{
	public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
	{
		// Invalid operations are ignored and reported as unhandled.
		if (!IsOperationValid())
		{
			return false;
		}
		switch (inputType)
		{
			// none is accepted but does nothing; any unlisted value falls through without a log.
			case Gfx2DInputTypeEnum.none: break;
			case Gfx2DInputTypeEnum.down: OnPointerDownInput(canvasPosition); break;
			case Gfx2DInputTypeEnum.up: OnPointerUpInput(canvasPosition); break;
			case Gfx2DInputTypeEnum.click: OnPointerClickInput(canvasPosition); break;
			case Gfx2DInputTypeEnum.beginDrag: OnPointerBeginDragInput(canvasPosition); break;
			case Gfx2DInputTypeEnum.drag: OnPointerDragInput(canvasPosition); break;
			case Gfx2DInputTypeEnum.endDrag: OnPointerEndDragInput(canvasPosition); break;
			case Gfx2DInputTypeEnum.cancelDrag: OnPointerCancelDragInput(canvasPosition); break;
			case Gfx2DInputTypeEnum.longPress: OnPointerLongPressInput(canvasPosition); break;
		}
		// Returns false for every input, whether handled or not.
		return false;
	}

	private void OnPointerBeginDragInput(Vector2 canvasPosition)
	{
		Debug.Log("OnPointerBeginDragInput");
	}

	public virtual void OnPointerDragInput(Vector2 canvasPosition)
	{
		Debug.Log("OnDragInput");
	}

	private void OnPointerEndDragInput(Vector2 canvasPosition)
	{
		Debug.Log("OnPointerEndDragInput");
	}

	private void OnPointerCancelDragInput(Vector2 canvasPosition)
	{
		Debug.Log("OnPointerCancelDragInput");
	}

	public virtual void OnPointerDownInput(Vector2 canvasPosition)
	{
		Debug.Log("OnPointerDownInput");
	}

	private void OnPointerUpInput(Vector2 canvasPosition)
	{
		Debug.Log("OnPointerUpInput");
	}

	private void OnPointerClickInput(Vector2 canvasPosition)
	{
		Debug.Log("OnPointerClickInput");
	}

	private void OnPointerLongPressInput(Vector2 canvasPosition)
	{
		Debug.Log("OnPointerLongPressInput");
	}

	public virtual bool IsOperationValid()
	{
		// Logs on every call, so each input received writes this line once while the method
		// returns false.
		Debug.Log("IsOperationValid " + false);
		return false;
	}
}
