/// <summary>
/// A mission's state, in the order it goes through them.
/// </summary>
public enum MissionStatusEnum{
	available,
	started,
	succeded,
	failed,
	finished,
}
