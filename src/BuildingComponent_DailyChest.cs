/*
 * Building component whose only behavior is its name, dailyChest.
 */
using UnityEngine;

public class BuildingComponent_DailyChest : BuildingComponent
{

	public override string GetComponentName()
	{
		return "dailyChest";
	}
}
