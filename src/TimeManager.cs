using System;

/// <summary>
/// The game's clock: real UTC time as seconds since 1970-01-01, the scale on which production,
/// cooldown and quest timestamps are stored and compared.
/// </summary>
public static class TimeManager
{
    static readonly DateTime ms_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Seconds since the epoch, with fractions of a second.
    /// </summary>
    public static double UtcTime
    {
        get { return (DateTime.UtcNow - ms_epoch).TotalSeconds; }
    }

    /// <summary>
    /// Whole seconds since the epoch, as sent with server requests.
    /// </summary>
    public static long EpochTime
    {
        get { return (long)UtcTime; }
    }
}
