/// <summary>
/// The building that houses a hero: finishing it unlocks the hero, who appears next to it.
/// </summary>
public class BuildingComponent_HeroUnlock : BuildingComponent
{
	public HeroActor GetHero()
	{
		return (asset as BuildingComponentAsset_HeroUnlock).hero;
	}

	public override void OnFinishBuilding()
	{
		base.OnFinishBuilding();
		HeroActor hero = GetHero();
		if (hero != null && CharacterManager.Instance != null && !CharacterManager.Instance.IsHeroUnlocked(hero))
		{
			CharacterManager.Instance.OnUnlockHero(hero, buildingInstance);
		}
	}
}
