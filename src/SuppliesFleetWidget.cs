/*
 * Lists every supply slot from the supply manager asset and reacts to selection. Picking a slot
 * that holds a vehicle remembers its index and raises onValidVehicleSelection. Picking an empty
 * slot snaps the selection back to the last valid index and shows a locked, buy or
 * insufficient-resources message. A confirmed purchase passes through slotIdToBuy to
 * OnBuySlotDelegate, which selects the new slot.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DorlaBex.Utils;
using UnityEngine.Events;

public class SuppliesFleetWidget : Gfx2DListCtrl
{
    public string lockedSlotString = "";

    [Tooltip("Event called only when a valid vehicle is selected.")]
    public UnityEvent onValidVehicleSelection = new UnityEvent();

    /// <summary>
    /// Slot awaiting purchase confirmation; -1 when there is none.
    /// </summary>
    private int slotIdToBuy = -1;

    /// <summary>
    /// List index of the last slot with a vehicle, reused by Refresh; -1 until one is chosen.
    /// </summary>
    private int lastSelectedItemIndex = -1;

    /// <summary>
    /// Write-only: assigning a list index selects that item.
    /// </summary>
    public int ForceVehicleSelection
    {
        set
        {
            SelectItem(value, true);
        }
    }

    public int GetSelectedSlot()
    {
        // An out-of-range selection, such as -1, falls back to the first item.
        int selectedIndex = SelectedIndex < 0 || SelectedIndex >= itemList.Count ? 0 : SelectedIndex;
        SuppliesFleetItemData selectedData = itemList[selectedIndex].data as SuppliesFleetItemData;
        return selectedData.slotId;
    }

    public override void Refresh()
    {
        Clear();
        int size = SupplyManager.Instance.supplyManagerAsset.supplySlots.Count;
        for (int i = 0; i < size; i++)
        {
            SuppliesFleetItemData d = new SuppliesFleetItemData();
            d.slotId = SupplyManager.Instance.supplyManagerAsset.supplySlots[i].slotId;
            AddItem(d, false);
        }

        // Rebuilding keeps the previous valid selection, or the first item the first time.
        SelectItem(lastSelectedItemIndex != -1 ? lastSelectedItemIndex : 0, true);
        Rect2D.RefreshLayout();
    }

    public void OnSelectionChange()
    {
        StartCoroutine(CoOnSelectionChagend());
    }

    private IEnumerator CoOnSelectionChagend()
    {
        int slotId = GetSelectedSlot();

        if (slotId == -1)
            yield break;

        // The vehicle index from SupplyManager is used as the list index for the selected slot.
        int index = SupplyManager.Instance.GetVehicleIndex(slotId);

        SuppliesFleetItemData selectedData = null;
        if (index >= 0 && index < itemList.Count)
        {
            selectedData = itemList[index].data as SuppliesFleetItemData;
        }

        Vehicle v = null;
        if (selectedData != null)
        {
            v = SupplyManager.Instance.GetVehicle(selectedData.slotId);
        }
        if (v != null)
        {
            lastSelectedItemIndex = index;
            onValidVehicleSelection.Invoke();
        }
        else
        {
            // The selection is put back on the last valid item before any message, so an empty
            // slot does not stay selected.
            lastSelectedItemIndex = Mathf.Clamp(lastSelectedItemIndex, 0, itemList.Count);
            SelectItem(lastSelectedItemIndex, true);

            int slot = slotId;
            ProductAmount slotCost = SupplyManager.Instance.GetSlotCost(slot);
            bool canBuySlot = SupplyManager.Instance.CanBuySlot(slot);
            if (!canBuySlot)
            {
                var msgData = new MessageBox.MessageBoxData();
                msgData.messageParams.Add(SupplyManager.Instance.GetUnlockLevelForSlot(slot).ToString());
                WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.CurrierSlotLocked, msgData);
            }
            else
            {
                bool canAfford = StorageManager.Instance.CanAfford(slotCost);
                if (canAfford)
                {
                    WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.CurrierBuySlot,
                                                                            new MessageBox.MessageBoxData(slotCost, true),
                                                                            OnBuySlotDelegate);
                    // Stored after the message box opens; OnBuySlotDelegate reads it once the
                    // player confirms.
                    slotIdToBuy = slot;
                }
                else
                {
                    WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(slotCost, false));
                }
            }
        }
        yield return 0;
    }

    private void OnBuySlotDelegate()
    {
        if (slotIdToBuy != -1)
        {
            SupplyManager.Instance.OnBuySlotDelegate(slotIdToBuy);
            int index = SupplyManager.Instance.GetVehicleIndex(slotIdToBuy);
            SelectItem(index, true);
            lastSelectedItemIndex = index;
            // Reset after the purchase so a repeated callback buys nothing.
            slotIdToBuy = -1;
        }
    }
}
