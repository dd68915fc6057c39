/*
 * Keeps a bridge's road connection and sprite in step with its placement through a child
 * BridgeRoadHelper. Both are refreshed after load, move and acceptance, and the connection is
 * cleared on removal; no state is saved.
 */
using UnityEngine;

public class BuildingComponent_BridgeRoad : BuildingComponent {

    public override string GetComponentName()
    {
        return "BridgeRoad";
    }

    /// <summary>
    /// Cached in OnCreate and used by every other method, so OnCreate must run first.
    /// </summary>
    BridgeRoadHelper helper;
    public override void OnCreate(BuildingComponentAsset _asset)
    {
        base.OnCreate(_asset);
        helper = GetComponentInChildren<BridgeRoadHelper>();
    }

    public override void AfterLoad()
    {
        base.AfterLoad();
        helper.UpdateBridge(true);
        helper.UpdateBridgeSprite();
    }

    public void UpdateBridgeSprite(string roadID)
    {
        helper.UpdateBridgeSprite(roadID);
    }

    public override string SaveToString()
    {
        string strVal = string.Empty;
        return strVal;
    }

    public override void OnChangePosition(TownMap townMap)
    {
        base.OnChangePosition(townMap);
        helper.UpdateBridge(true);
        helper.UpdateBridgeSprite();
    }

    public override void LoadFromString(string strVal)
    {

    }

    public override void OnAccept(TownMap townMap)
    {
        base.OnAccept(townMap);
        helper.UpdateBridge(true);
        helper.UpdateBridgeSprite();
    }

    public override void OnRemove()
    {
        // Passing false drops the bridge's connection before the sprite refresh; base OnRemove is
        // not called here.
        helper.UpdateBridge(false);
        helper.UpdateBridgeSprite();
    }

    public void UpdateMapCell(TownMap townMap, bool bAdd)
    {
        // Only additions refresh the sprite; removals do nothing.
        if (bAdd)
        {
            helper.UpdateBridgeSprite();
        }
    }
}
