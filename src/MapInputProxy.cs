/*
 * Forwards each input event and each registration query unchanged to the assigned map input
 * receiver and returns its answer; mapInputReceiver must be set first.
 */
using UnityEngine;

public class MapInputProxy : Gfx2DInputReceiverBase
{
    public MapInputReceiver mapInputReceiver;
    public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
    {
        return mapInputReceiver.OnReceiveInput(inputChannel, canvasPosition, inputType);
    }

    public override bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
    {
        return mapInputReceiver.RegisteredForEvent( inputType );
    }
}
