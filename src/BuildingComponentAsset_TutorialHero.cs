/*
 * Hero variant of the tutorial asset, mapped to BuildingComponent_TutorialHero and inheriting the
 * tutorial item list.
 */
using System;

public class BuildingComponentAsset_TutorialHero : BuildingComponentAsset_Tutorial
{
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_TutorialHero);
    }

    public override string GetAssetName()
    {
        return "ComponentTutorialHero";
    }
}
