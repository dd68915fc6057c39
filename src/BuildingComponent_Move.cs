/*
 * Tracks when a building was last moved, saves that time as plain text, and uses it with the
 * asset's cooldown to decide whether the default move buttons appear in the building menu.
 * OnChangePosition stamps the current time, so the cooldown restarts from every relocation.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingComponent_Move : BuildingComponent
{
    // Properties
    public double lastTimeMoved;

    // Functions

    public override string GetComponentName()
    {
        return "move";
    }

    public override void OnCreate(BuildingComponentAsset _asset)
    {
        base.OnCreate(_asset);
        // Zero means never moved, so moving is allowed once UtcTime reaches the cooldown value.
        lastTimeMoved = 0;
    }

    public override string SaveToString()
    {
        string retStr = lastTimeMoved.ToString();
        return retStr;
    }

    public override void LoadFromString(string strVal)
    {
        lastTimeMoved = Util.ParseDouble(strVal);
    }

    private bool CanMove()
    {
        BuildingComponentAsset_Move asset = this.asset as BuildingComponentAsset_Move;
        // A cooldown of zero or less turns the limit off. Otherwise, with cooldown 60 and a last
        // move at 1000, moving is allowed from UtcTime 1060 on.
        if(asset.cooldown <= 0f)
        {
            return true;
        }
        return TimeManager.UtcTime - lastTimeMoved >= asset.cooldown;
    }

    public void MarkMove()
    {
        lastTimeMoved = TimeManager.UtcTime;
    }

    public override void AddMenuButtons(BuildingMenuAsset menuAsset, List<MenuButtonData> menu)
    {
        if (CanMove())
        {
            // Default buttons are offered only while moving is allowed, and only when the asset
            // has no buttons of its own or opts to include the defaults. The asset's own buttons
            // below are added either way.
            if (asset.menuButtonList.Count == 0 || asset.includeDefaultMenuButtons)
            {
                menu.AddRange(menuAsset.GetMenuForComponent(asset.GetType()));
            }
        }
        menu.AddRange(asset.menuButtonList);
    }

    public override void OnChangePosition(TownMap townMap)
    {
        base.OnChangePosition(townMap);

        lastTimeMoved = TimeManager.UtcTime;
    }
}
