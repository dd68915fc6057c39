/*
 * Component that only reports its component name, noticeboard.
 */
using UnityEngine;

public class BuildingComponent_NoticeBoard : BuildingComponent
{
    // Functions

    public override string GetComponentName()
    {
        return "noticeboard";
    }
}
