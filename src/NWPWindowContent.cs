/*
 * Base window content that exposes onOpen and onClose UnityEvents, so listeners wired in the
 * Inspector run when the window opens or closes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;


/// <summary>
/// This class represents a window
/// </summary>
public class NWPWindowContent : Gfx2DWindowContent {


    public UnityEvent onOpen = new UnityEvent();
    public UnityEvent onClose = new UnityEvent();

    /// <summary>
    /// Fires onOpen and then calls the base class's OnOpenComplete. A subclass that overrides
    /// OnOpen without calling this method skips the event.
    /// </summary>
    public override void OnOpen()
    {
        onOpen.Invoke();
        base.OnOpenComplete();
    }
    public override void OnClose()
    {
        onClose.Invoke();
        base.OnClose();

    }

}
