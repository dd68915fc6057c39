/*
 * Two-button toggle in which the on button's active flag is the state, and Set keeps exactly one
 * of the two buttons active. The button handlers raise toggleEvent with the new state, while the
 * public Set(bool) changes it without notifying.
 */
using DorlaBex.Utils;
using UnityEngine;
using UnityEngine.Events;

public class ToggleWidget  : MonoBehaviour
{
    public Gfx2DButtonFast  onButton;
    public Gfx2DButtonFast  offButton;

    public BoolEvent        toggleEvent;

    public bool IsOn()
    {
        return onButton.gameObject.activeSelf;
    }

    public void OnToggleOn()
    {
        Set(true, true);
    }

    public void OnToggleOff()
    {
        Set(false, true);
    }
    void Set(bool bOn, bool bNotify)
    {
        onButton.gameObject.SetActive(bOn);
        offButton.gameObject.SetActive(!bOn);

        // Both branches refresh the off button's parent layout after the swap.
        if (bOn)
        {
            offButton.Rect2D.parentRect.RefreshLayout();
        }
        else
        {
            offButton.Rect2D.parentRect.RefreshLayout();
        }

        if (bNotify)
            toggleEvent.Invoke(IsOn());
    }

    public void Set(bool bOn)
    {
        Set(bOn, false);
    }

}
