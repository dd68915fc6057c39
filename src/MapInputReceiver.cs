using UnityEngine;

using UnityEngine.EventSystems;

public class MapInputReceiver : Gfx2DInputReceiverBase
{

    public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition,
        Gfx2DInputTypeEnum inputType)
    {
        // A close-up view takes input first; the building manager sees it only when no close-up is
        // open and it accepts events.
        if (BuildingComponent_CloseUp.Instance != null) {
            BuildingComponent_CloseUp.Instance.OnReceiveInput(inputChannel, canvasPosition, inputType);
        }
        else if (BuildingManager.Instance != null && BuildingManager.Instance.CanProcessInputEvents)
        {
            BuildingManager.Instance.OnReceiveInput(inputChannel, canvasPosition, inputType);
        }

        // The base result is returned whichever target got the event.
        return base.OnReceiveInput( inputChannel, canvasPosition, inputType );
	}

    /// <summary>
    /// Determines whether this instance is registered for the specified inputType event.
    /// </summary>
    /// <param name="inputType">Input type.</param>
    public override bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
    {
        // This input receiver is receiving all types of input events.
        return true;
    }
}
