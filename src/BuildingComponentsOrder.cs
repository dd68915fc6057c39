/*
 * Creatable editor asset holding an ordered list of component name strings.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BuildingComponentsOrder", menuName = "Builder/Buildings/BuildingComponentsOrder", order = 20)]
public class BuildingComponentsOrder : ScriptableObject
{
    public List<string> ComponentsOrder;
}
