/// <summary>
/// Repeat intervals numbered from one, so zero matches no named member.
/// </summary>
public enum ELocalNotificationRepeatInterval
{
    MINUTE = 1,
    HOUR   = 2,
    DAY    = 3,
    WEEK   = 4
}
