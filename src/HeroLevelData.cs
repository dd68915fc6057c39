[System.Serializable]
public class HeroLevelData {
	public int xp;
	public SubclassPropertyHeroAbility ability;
	public int abilityValue;
	/// <summary>
	/// Excluded from serialization, so totalXp is not saved with the other fields.
	/// </summary>
	[System.NonSerialized]
	public int totalXp;
}
