using UnityEngine;
using System;

/// <summary>
/// People carrier component; it only binds the runtime type and the display key.
/// </summary>
public class BuildingComponentAsset_PeopleCarrier : BuildingComponentAsset
{
    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_PeopleCarrier);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "peopleCarrier";
    }
    #endregion
}
