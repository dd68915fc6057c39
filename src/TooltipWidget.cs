/*
 * Tooltip base whose Open and Close only raise events for listeners to act on, plus a helper that
 * refreshes its Gfx2DRect layout once at Start.
 */
using DorlaBex.Utils;
using UnityEngine;
using UnityEngine.Events;

public class TooltipHelper : MonoBehaviour
{
    public TooltipWidget    tooltipWidget;

    void Start()
    {
        GetComponent<Gfx2DRect>().RefreshLayout();
    }
}

public class TooltipWidget : Gfx2DComponent
{
    public Animator     animator;

    public UnityEvent   openEvent;
    public UnityEvent   closeEvent;

    public void Open()
    {
        openEvent.Invoke();
    }

    public void Close()
    {
        closeEvent.Invoke();
    }
}
