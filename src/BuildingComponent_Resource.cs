/*
 * Marks a building as a resource, adding only its component name.
 */
using UnityEngine;

public class BuildingComponent_Resource : BuildingComponent {
	public override string GetComponentName() {
		return "resource";
	}
}
