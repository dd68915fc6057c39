/*
 * Finds the hero building's required level in the first upgrade, within its upgrade components,
 * whose component list holds a BuildingComponentAsset_HeroUnlock. The level is that upgrade's
 * first player level restriction. With no such upgrade the level stays -1, so any player level of
 * -1 or above counts as unlocked.
 */
using System;
using UnityEngine;

public class BuildingComponent_TutorialHero : BuildingComponent_Tutorial
{
	public BuildingComponent_TutorialHero ()
	{
	}

	/// <summary>
	/// Get the lock status of the building
	/// </summary>
	public override LockStatus GetLockStatus ()
	{
		int levelRequired = -1;
		foreach(var comp in buildingInstance.buildingAsset.componentList)
		{
			if (comp is BuildingComponentAsset_Upgrade)
			{
				var upgradeComponent = comp as BuildingComponentAsset_Upgrade;
				foreach (var upg in upgradeComponent.upgradeList)
				{
					// Exact type comparison, so subclasses of BuildingComponentAsset_HeroUnlock
					// are not matched.
					var upgradeHeroComp = upg.componentList.Find(x => x.GetType() == typeof(BuildingComponentAsset_HeroUnlock)) as BuildingComponentAsset_HeroUnlock;
					if (upgradeHeroComp != null)
					{
						// Needs at least one restriction on that upgrade; indexing an empty list
						// throws.
						levelRequired = upg.BuildComponent.playerLevelRestrictions[0].playerLevel;
						return IsUnlocked(levelRequired);
					}
				}
			}
		}

		return IsUnlocked(levelRequired);
	}

	private Type GetConditionType() {
		return typeof(BuildingComponentAsset_Upgrade);
	}

	private LockStatus IsUnlocked(int minLevelRequired) {
		return GameplayManager.Instance.player.CurrentLevel >= minLevelRequired ? LockStatus.UNLOCKED : LockStatus.LOCKED;
	}
}
