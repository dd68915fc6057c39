/*
 * Buffers analytics events and mirrors the buffer to a binary file in persistent storage, so
 * events still pending can be reloaded by Init. AddEvent stamps each event and writes the whole
 * list after every addition, but once five events are held it calls AnalyticsManager.Flush
 * instead. Init reloads the file and keeps its events only when the stored version equals
 * AnalyticsManager.Version. Cleanup empties both the list and the file. The file holds the version
 * and the event count, then for each event its timestamp, its type as an int, its parameter count
 * and its tagged values.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class EventCollector
{
    [System.Serializable]
    public class EventCache
    {
        public int m_version;
        public List<AnalyticsEvent> m_eventList;
    }

    /// <summary>
    /// A tag byte is written before each parameter and ReadValue maps it back, so these numbers
    /// must stay the same as in existing files.
    /// </summary>
    const byte ValueNull = 0;
    const byte ValueInt = 1;
    const byte ValueFloat = 2;
    const byte ValueDouble = 3;
    const byte ValueString = 4;

    public List<AnalyticsEvent> m_eventList = new List<AnalyticsEvent> ();
    string m_saveFileName = "/analytics.dat";

    int CacheSize
    {
        get { return 5; }
    }

    string FileName
    {
        get { return Application.persistentDataPath + m_saveFileName; }
    }

    public void AddEvent (Statistics.EventOpType eventType, params object[] values)
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent ();
        analyticsEvent.m_type = eventType;
        analyticsEvent.m_timestamp = TimeManager.UtcTime;

        // Every event starts with two implicit parameters before the caller's values: the map id
        // (or "(null)" when no LevelManager exists) and the UTC time. Declared parameter names
        // must line up with these two first.
        analyticsEvent.AddParam (LevelManager.Instance == null? "(null)" : LevelManager.Instance.CurrentMapId); // MapId
        analyticsEvent.AddParam(TimeManager.UtcTime);
        analyticsEvent.AddParams (values);
        m_eventList.Add (analyticsEvent);

        // At CacheSize (5) events the flush path runs and no file write happens here. Below that
        // count, the full list is rewritten each time.
        if (m_eventList.Count >= CacheSize)
        {
            AnalyticsManager.Instance.Flush ();
        }
        else
        {
            DumpToFile ();
        }
    }

    public void Init ()
    {
        if (File.Exists (FileName))
        {
            // The list is cleared even when the read fails or the version differs, so unreadable
            // or old-version data is dropped rather than merged.
            m_eventList.Clear ();

            EventCache info;
            using (FileStream file = File.Open (FileName, FileMode.Open))
            {
                info = ReadCache (file);
            }
            if (info != null && info.m_version == AnalyticsManager.Version)
            {
                m_eventList = info.m_eventList;
            }
        }
    }

    public void Cleanup ()
    {
        m_eventList.Clear ();
        DumpToFile ();
    }

    private void DumpToFile()
    {
        EventCache cache = new EventCache();
        cache.m_version = AnalyticsManager.Version;
        cache.m_eventList = m_eventList;
        // File.Create truncates, so each dump replaces the file with the current list.
        using (FileStream file = File.Create(FileName))
        {
            WriteCache(file, cache);
            file.Close();
        }
    }

    static void WriteCache(Stream stream, EventCache cache)
    {
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(cache.m_version);
        writer.Write(cache.m_eventList.Count);
        foreach (AnalyticsEvent evt in cache.m_eventList)
        {
            writer.Write(evt.m_timestamp);
            writer.Write((int)evt.m_type);
            writer.Write(evt.m_params.Count);
            foreach (Value param in evt.m_params)
            {
                WriteValue(writer, param);
            }
        }
        writer.Flush();
    }

    static void WriteValue(BinaryWriter writer, Value param)
    {
        // A null Value and a Value holding null both get the null tag. Any other non-numeric
        // object is stored through ToString and reads back as a string.
        object obj = param == null ? null : param.Object;
        if (obj == null)
        {
            writer.Write(ValueNull);
        }
        else if (obj is int)
        {
            writer.Write(ValueInt);
            writer.Write((int)obj);
        }
        else if (obj is float)
        {
            writer.Write(ValueFloat);
            writer.Write((float)obj);
        }
        else if (obj is double)
        {
            writer.Write(ValueDouble);
            writer.Write((double)obj);
        }
        else
        {
            writer.Write(ValueString);
            writer.Write(obj.ToString());
        }
    }

    /// <summary>
    /// Any read error, such as a truncated file or the unknown-tag exception from ReadValue, yields
    /// null, so Init ignores the file.
    /// </summary>
    static EventCache ReadCache(Stream stream)
    {
        try
        {
            BinaryReader reader = new BinaryReader(stream);
            EventCache cache = new EventCache();
            cache.m_version = reader.ReadInt32();
            int eventCount = reader.ReadInt32();
            cache.m_eventList = new List<AnalyticsEvent>();
            for (int i = 0; i < eventCount; ++i)
            {
                AnalyticsEvent evt = new AnalyticsEvent();
                evt.m_timestamp = reader.ReadDouble();
                evt.m_type = (Statistics.EventOpType)reader.ReadInt32();
                int paramCount = reader.ReadInt32();
                for (int j = 0; j < paramCount; ++j)
                {
                    evt.m_params.Add(ReadValue(reader));
                }
                cache.m_eventList.Add(evt);
            }
            return cache;
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    static Value ReadValue(BinaryReader reader)
    {
        byte tag = reader.ReadByte();
        switch (tag)
        {
            case ValueNull: return new Value((object)null);
            case ValueInt: return new Value(reader.ReadInt32());
            case ValueFloat: return new Value(reader.ReadSingle());
            case ValueDouble: return new Value(reader.ReadDouble());
            case ValueString: return new Value(reader.ReadString());
        }
        throw new InvalidDataException("Unknown value type in analytics cache");
    }
}
