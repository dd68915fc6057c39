/// <summary>
/// How the quest walk reached a quest, kept for debug messages.
/// </summary>
public enum DbgSourceEnum{
	trigger,
	_event,
	unlock,
	subquest,
}
