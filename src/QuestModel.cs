/// <summary>
/// Task states run from locked, which is zero, up to finished; categories start at none, which is
/// zero.
/// </summary>
public enum TaskStatusEnum{
	locked,
	available,
	inProgress,
	finished	
}

public enum QuestCategoryEnum{
	none		= 0,
	multiquest	= 1,
	building	= 2,
	product		= 3,
    character   = 4,
    exploring   = 5,
    combat      = 6,
}
