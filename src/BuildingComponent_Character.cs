/*
 * Gives a building the character component name and nothing else.
 */
using UnityEngine;

public class BuildingComponent_Character : BuildingComponent {

    public override string GetComponentName()
    {
        return "character";
    }
}
