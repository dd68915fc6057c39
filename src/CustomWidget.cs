/*
 * Opens the window whose id is in customWindowId when this widget is clicked, then passes every
 * input on to the base handler. RegisteredForEvent returns true for all input types, so the widget
 * receives every one of them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomWidget : Gfx2DInputReceiverBase
{

    public WindowIdEnum customWindowId;

    public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
    {
        switch (inputType)
        {
            case Gfx2DInputTypeEnum.click:
                 WindowManager.Instance.OpenWindow(customWindowId.Value, 0);
                break;
        }
        return base.OnReceiveInput(inputChannel, canvasPosition, inputType);
    }

    public override bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
    {
        return true;
    }

}
