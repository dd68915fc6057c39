/*
 * Configures a link component: its role in a chain (start point, link or end point), the id it
 * starts from and the list of ids it can end at.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingComponentAsset_Link : BuildingComponentAsset
{
    public enum LinkTypeEnum
    {
        startPoint,
        link,
        endPoint,
    }

    /// <summary>
    /// linkType is startPoint unless the asset sets another value.
    /// </summary>
    [Header("Component Specific")]
    public LinkTypeEnum linkType = LinkTypeEnum.startPoint;
    public LinkIdEnum startLinkId;
    public List<LinkIdEnum> endLinkIdList;
    //=============================================================================================

    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Link);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "link";
    }

    #endregion
}
