/*
 * Workshop variant of the tutorial asset, mapped to BuildingComponent_TutorialWorkshop. It sits
 * beside a serializable record pairing a required product amount, a reward amount and a tutorial
 * item id.
 */
using System;

[Serializable]
public class RequiredWorkshopTutorialProduct
{
    public ProductAmount productAmount;
    public ProductAmount reward;
    public TutorialItemIdEnum tutorialItemId;
}

public class BuildingComponentAsset_TutorialWorkshop : BuildingComponentAsset_Tutorial
{
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_TutorialWorkshop);
    }

    public override string GetAssetName()
    {
        return "ComponentTutorialWorkshop";
    }

}
