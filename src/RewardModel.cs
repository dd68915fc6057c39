/// <summary>
/// Drop chances use negative values; reward statuses start at unknown, which is zero.
/// </summary>
public enum RandomDropChance {
	high	= -1,
	low		= -2,
	none	= -3,
}

public enum RewardStatusEnum{
	unknown		= 0,	
	accepted	= 1,		
	rejected	= 2,		
}
