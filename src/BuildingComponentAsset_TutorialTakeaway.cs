/*
 * Takeaway variant of the tutorial asset, mapped to BuildingComponent_TutorialTakeaway, with no
 * fields beyond the inherited ones.
 */
using System;
using UnityEngine;


public class BuildingComponentAsset_TutorialTakeaway : BuildingComponentAsset_Tutorial
{

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_TutorialTakeaway);
    }

    public override string GetAssetName()
    {
        return "ComponentTutorialTakeaway";
    }
}
