/*
 * Window proxy settings: a list of links, each a window id with an icon and a delegate object.
 * Maps to BuildingComponent_WindowProxy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingComponentAsset_WindowProxy : BuildingComponentAsset
{
    [Header("Component Specific")]
    public List<WindowLink> windowList;

    [Serializable]
    public class WindowLink
    {
        public WindowIdEnum windowId;
        public Sprite icon;
        public DelegateObject delegateObject;
    }

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_WindowProxy);
    }

    public override string GetAssetName()
    {
        return "windowProxy";
    }
}
