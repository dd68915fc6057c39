/*
 * A list control that places each added item into a fixed, preassigned slot instead of laying
 * items out itself, and fires its tap event on every click before the base input handling.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorkshopCustomList : Gfx2DListCtrl
{
    [UnityLayerAtribute] public int templateLayer;
    public List<Gfx2DRect> predefinePosition;

    //Gets a new item when needed
    public override void AddItem(Gfx2DListItemData itemData, bool bRefreshLayout = true)
    {
        // The n-th item goes under predefinePosition[n], so the list holds only as many items as
        // there are slots.
        var tempItem = GetNewItem(true);
        var tempItemRect = tempItem.Rect2D;

        tempItemRect.SetParent(predefinePosition[itemList.Count]);
        tempItemRect._transform.SetAsLastSibling();

        tempItem.gameObject.SetActive(true);

        // The index is set before the item is added, so it equals the item's position in itemList.
        itemData.itemIndex = itemList.Count;
        tempItem.gameObject.SetLayer(templateLayer, true);

        itemList.Add(tempItem);

        // SetItem runs last, once the item is active, placed and in itemList.
        tempItem.SetItem(itemData);
    }

    public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
    {
        switch (inputType)
        {
            case Gfx2DInputTypeEnum.click:
                onTap.Invoke();
                break;
        }
        return base.OnReceiveInput(inputChannel, canvasPosition, inputType);
    }
}
