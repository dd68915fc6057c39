/*
 * Tutorial building component adding nothing to the base class.
 */
using UnityEngine;

public class BuildingComponent_TutorialTakeaway : BuildingComponent_Tutorial
{
	public BuildingComponent_TutorialTakeaway ()
	{
	}

}
