/*
 * Gives a building the caravan component name and nothing else.
 */
using UnityEngine;

public class BuildingComponent_Caravan : BuildingComponent {

    public override string GetComponentName()
    {
        return "caravan";
    }
}
