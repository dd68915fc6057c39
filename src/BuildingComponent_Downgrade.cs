/*
 * Building component whose only behavior is its name, ComponentDowngrade.
 */
using UnityEngine;

public class BuildingComponent_Downgrade : BuildingComponent {

	public override string GetComponentName()
	{
		return "ComponentDowngrade";
	}
}
