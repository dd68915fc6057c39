using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Takes all input while a building is placed or moved (BuildingManager captures the input for it):
/// touches on the building menu's buttons go to those buttons, all others go to the map, so the
/// building can be dragged but nothing on the HUD reacts.
/// </summary>
public class BuildingPanelInput : Gfx2DInputReceiverBase
{
    private List<Gfx2DInputReceiverBase> m_buttons = new List<Gfx2DInputReceiverBase>();
    // Receiver that got each channel's down event, so the rest of that touch goes there too.
    private Dictionary<int, Gfx2DInputReceiverBase> m_touchReceivers = new Dictionary<int, Gfx2DInputReceiverBase>();

    /// <summary>
    /// Collects the buttons that stay usable: those of the building menu.
    /// </summary>
    public void SetupButtons()
    {
        m_buttons.Clear();
        m_touchReceivers.Clear();
        if (BuildingMenu.Instance != null)
        {
            m_buttons.AddRange(BuildingMenu.Instance.GetComponentsInChildren<Gfx2DButtonFast>(true));
        }
    }

    public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
    {
        Gfx2DInputReceiverBase receiver;
        if (inputType == Gfx2DInputTypeEnum.down || !m_touchReceivers.TryGetValue(inputChannel.id, out receiver))
        {
            receiver = GetButtonAt(inputChannel.position, inputType);
            m_touchReceivers[inputChannel.id] = receiver;
        }
        if (inputType == Gfx2DInputTypeEnum.up)
        {
            m_touchReceivers.Remove(inputChannel.id);
        }

        if (receiver != null)
        {
            return receiver.OnReceiveInput(inputChannel, canvasPosition, inputType);
        }

        MapInputReceiver mapInput = MainGameObject.Instance.mapInputReceiver;
        return mapInput != null && mapInput.OnReceiveInput(inputChannel, canvasPosition, inputType);
    }

    /// <summary>
    /// Front-most active button under the point that takes this kind of input, or null.
    /// </summary>
    private Gfx2DInputReceiverBase GetButtonAt(Vector2 position, Gfx2DInputTypeEnum inputType)
    {
        Gfx2DInputReceiverBase result = null;
        foreach (Gfx2DInputReceiverBase button in m_buttons)
        {
            if (button != null && button.gameObject.activeInHierarchy && button.IsPointInRect(position) &&
                button.RegisteredForEvent(inputType) && (result == null || button.zOrder < result.zOrder))
            {
                result = button;
            }
        }
        return result;
    }

    /// <summary>
    /// Input reaches this panel only while it holds the capture.
    /// </summary>
    public override bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
    {
        return false;
    }
}
