using System.Collections.Generic;

/// <summary>
/// The analytics pipeline: events are buffered by the EventCollector (cached in analytics.dat)
/// and flushed, five at a time, to the file transport, which appends them to analytics.log under
/// persistentDataPath. Nothing leaves the machine.
/// </summary>
public class AnalyticsManager
{
    /// <summary>
    /// Version of the analytics.dat cache; a cache of another version is dropped.
    /// </summary>
    public static int Version = 1;

    static AnalyticsManager ms_instance;
    public static AnalyticsManager Instance
    {
        get
        {
            if (ms_instance == null)
            {
                ms_instance = new AnalyticsManager();
            }
            return ms_instance;
        }
    }

    EventCollector m_collector = new EventCollector();
    TransportFile m_transportFile = new TransportFile();
    Dictionary<Statistics.EventOpType, AnalyticsEventDeclaration> m_declarations = new Dictionary<Statistics.EventOpType, AnalyticsEventDeclaration>();

    AnalyticsManager()
    {
        m_transportFile.Init();
        m_collector.Init();
    }

    /// <summary>
    /// The collector puts MapId and OpDate first. Statistics events add the id and value of their
    /// Event row; NWPDDNA events who sent them, their name and their parameters.
    /// </summary>
    public AnalyticsEventDeclaration GetEventDeclaration(Statistics.EventOpType type)
    {
        AnalyticsEventDeclaration declaration;
        if (!m_declarations.TryGetValue(type, out declaration))
        {
            declaration = (type == Statistics.EventOpType.ddna)
                ? new AnalyticsEventDeclaration(type, AnalyticsEvent.UseAll, "MapId", "OpDate", "UserID", "EventName", "EventParams")
                : new AnalyticsEventDeclaration(type, AnalyticsEvent.UseAll, "MapId", "OpDate", "Id", "Value");
            m_declarations.Add(type, declaration);
        }
        return declaration;
    }

    public void AddEvent(Statistics.EventOpType type, params object[] values)
    {
        m_collector.AddEvent(type, values);
    }

    /// <summary>
    /// Hands the buffered events to the file transport and empties the buffer. A missing value
    /// (no map yet) is written as the collector writes a missing level: "(null)".
    /// </summary>
    public void Flush()
    {
        foreach (AnalyticsEvent evt in m_collector.m_eventList)
        {
            for (int i = 0; i < evt.m_params.Count; i++)
            {
                if (evt.m_params[i] == null || evt.m_params[i].Object == null)
                {
                    evt.m_params[i] = new Value("(null)");
                }
            }
            m_transportFile.AddEvent(evt);
        }
        m_transportFile.ProcessEvents();
        m_collector.Cleanup();
    }
}
