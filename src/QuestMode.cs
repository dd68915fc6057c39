/// <summary>
/// Quest counting modes, compared as ints with SimpleQuestAsset.Mode: storyline counts from the
/// quest's start.
/// </summary>
public enum QuestMode{
	storyline = (int)SimpleQuestAsset.Mode.StartingNow,
}
