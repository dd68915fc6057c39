using System.Collections.Generic;

/// <summary>
/// Adjust attribution events waiting for the Adjust SDK, which this build does not include: the
/// events stay recorded in pendingEvents.
/// </summary>
public static class AdjustSettings
{
    public class TrackEventData
    {
        public Statistics.AdjustEventType eventType;
        public Dictionary<string, string> parameters;

        public TrackEventData(Statistics.AdjustEventType _eventType, Dictionary<string, string> _parameters = null)
        {
            eventType = _eventType;
            parameters = _parameters;
        }
    }

    public static List<TrackEventData> pendingEvents = new List<TrackEventData>();
}
