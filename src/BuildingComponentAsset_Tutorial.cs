/*
 * Tutorial component settings: a building id and a list of helpers that link a building component
 * event to a tutorial item id and asset. GetTutorialItem lets subclasses and callers pick the
 * helper for a given event.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TutorialItemHelper
{
    public BuildingComponentEvent OnEvent;
    public TutorialItemIdEnum turorialItemId;
    public TutorialAsset asset;
}
public class BuildingComponentAsset_Tutorial : BuildingComponentAsset
{
    [UnityEngine.Header("Component Specific")]
    public TutorialBuildingIdEnum tutorialBuildingId;
    public List<TutorialItemHelper> TutorialItems = new List<TutorialItemHelper>();

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Tutorial);
    }

    public override string GetAssetName()
    {
        return "ComponentTutorial";
    }

    /// <summary>
    /// List.Find returns the first helper whose event matches, or null when none does, so callers
    /// must handle null. Duplicate events past the first are never returned.
    /// </summary>
    public virtual TutorialItemHelper GetTutorialItem(BuildingComponentEvent onEvent)
    {
        return TutorialItems.Find(x => x.OnEvent == onEvent);
    }
}
