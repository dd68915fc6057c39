using UnityEngine;
using System;

/// <summary>
/// Mini-game component: the window to open, game properties, icon and placeholder text.
/// </summary>
public class BuildingComponentAsset_MiniGame : BuildingComponentAsset
{
    [Header("Component Specific")]
    public string comingSoonText = "Coming soon...";
    public WindowIdEnum windowId;
    public MinigameProperties minigameAsset;
    public Sprite minigameIcon;

    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_MiniGame);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "miniGame";
    }
    #endregion
}
