/*
 * Passes input events of every type to the TutorialWidget on the same GameObject.
 */
using UnityEngine;
public class TutorialInputReceiver : Gfx2DInputReceiverBase
{
    private TutorialWidget widget;

    protected override void OnEnable()
    {
        // The widget is cached before base.OnEnable runs, so it is set before the base setup.
        widget = GetComponent<TutorialWidget>();
        base.OnEnable();
    }

    override public bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
    {
        widget.OnReceiveInput(inputChannel, canvasPosition, inputType);

        return false;
    }

    override public bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
    {
        return true;  
    }
}
