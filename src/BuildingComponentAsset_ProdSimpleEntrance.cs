using System;

/// <summary>
/// Entrance variant of simple production. It keeps the same data but binds a different runtime
/// type.
/// </summary>
public class BuildingComponentAsset_ProdSimpleEntrance : BuildingComponentAsset_ProdSimple
{
    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_ProdSimple_Entrance);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "ProdSimpleEntrance";
    }
    #endregion
}
