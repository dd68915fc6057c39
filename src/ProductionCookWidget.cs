/*
 * Handles taps and drags over a building's cook slots. The slots are ProductionWorkItem children,
 * collected once and cached. Pointer input is hit-tested against each slot's rectangle, and the
 * first slot hit decides the action from its state. A tap buys a locked slot, speeds up an
 * available one when GetAvailability allows it, or collects a finished one. A drag only collects.
 */
using UnityEngine;

public class ProductionCookWidget : SwipeHandler
{
    #region Private Properties

    private ProductionWorkItem[] _items;
    /// <summary>
    /// Cached on first access. GetAvailableFreeSlot, GetProductionSlot and the pointer handlers
    /// read _items directly, so something such as RefreshContent must have used GetItems before
    /// them.
    /// </summary>
    private ProductionWorkItem[] GetItems
    {
        get
        {
            if (_items == null)
            {
                _items = GetComponentsInChildren<ProductionWorkItem>();
            }
            return _items;
        }
    }

    private ProductionHud _hud;
    private ProductionHud Hud
    {
        get
        {
            if (_hud == null)
            {
                _hud = gameObject.FindFirstParentWithComponent<ProductionHud>();
            }
            return _hud;
        }
    }

    #endregion Private Properties

    #region Public Methods

    public void RefreshContent()
    {
        foreach (ProductionWorkItem item in GetItems)
        {
            item.RefreshContent();
        }
    }

    public void OnWorkSlotPurchased()
    {
        // cookSlots is a count, so the newest slot sits at cookSlots - 1. For example, after a
        // third slot is bought, item 2 is refreshed.
        GetItems[Hud.BuildingData.cookSlots - 1].RefreshContent();
    }

    #endregion Public Methods

    public override bool IsOperationValid()
    {
        // Always returns true. Slot checks are made in the pointer handlers instead.
        return true; //handled internally
    }

    internal int GetAvailableFreeSlot()
    {
        // Returns the index of the first slot ready for cooking, or -1 when none is ready.
        int availableSlot = -1;
        for (int i = 0; i < _items.Length; i++)
        {
            if (_items[i].IsReadyForCooking())
            {
                availableSlot = i;
                break;
            }
        }

        return availableSlot;
    }

    public override void OnPointerDownInput(Vector2 canvasPosition)
    {
        int availableSlot = GetProductionSlot(canvasPosition);
        if (availableSlot >= 0)
        {
            switch (_items[availableSlot].currentType)
            {
                case ProductionWorkItem.PopupType.Locked:
                    _items[availableSlot].OnBuySlot();
                    break;
                case ProductionWorkItem.PopupType.Available:
                    if (_items[availableSlot].GetAvailability())
                    {
                        _items[availableSlot].OnSpeedUp();
                    }
                    break;
                case ProductionWorkItem.PopupType.Complete:
                    _items[availableSlot].OnCollect();
                    break;
            }
        }
    }

    /// <summary>
    /// Each drag event that lands on a finished slot collects it, so one swipe can collect several
    /// slots. Locked and available slots ignore drags.
    /// </summary>
    public override void OnPointerDragInput(Vector2 canvasPosition)
    {
        int availableSlot = GetProductionSlot(canvasPosition);
        if (availableSlot >= 0)
        {
            switch (_items[availableSlot].currentType)
            {
                case ProductionWorkItem.PopupType.Locked:
                    break;
                case ProductionWorkItem.PopupType.Available:
                    break;
                case ProductionWorkItem.PopupType.Complete:
                    _items[availableSlot].OnCollect();
                    break;
            }
        }
    }

    private int GetProductionSlot(Vector2 canvasPosition)
    {
        // Returns the first slot whose rectangle contains the point, or -1. Overlapping slots
        // resolve to the lower index.
        for (int i = 0; i < _items.Length; i++)
        {
            if (_items[i].Rect2D.IsCanvasPointInRect(canvasPosition))
            {
                return i;
            }
        }

        return -1;
    }
}
