/*
 * A building-list variant whose drag handling simply defers to its base.
 */
using UnityEngine;

public class Gfx2DListCtrl_BuildingList : Gfx2DListCtrl_ReusableItems
{
    public override void OnDrag(Gfx2DInputManager.InputChannel inputChannel)
    {
        base.OnDrag(inputChannel);
    }
}
