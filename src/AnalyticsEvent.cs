/*
 * Holds analytics events as a type tag plus an ordered list of loosely typed parameter values.
 * Each event's name and parameter names come from a declaration looked up by type through
 * AnalyticsManager. Value boxes an int, float, double, string or any object, and its typed getters
 * fall back to zero or empty when the stored kind differs. AnalyticsEventDeclaration carries the
 * name, the parameter names and a bit mask of the transports that accept the event.
 * AnalyticsEvent.ToString pairs parameters with those names by position.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Value
{
    object m_value; //value is either int, float, double or string

    public Value(int iVal)      { m_value = iVal; }
    public Value(float fVal)    { m_value = fVal; }
    public Value(double val)    { m_value = val; }
    public Value(string strVal) { m_value = strVal; }
    public Value(object oVal) { m_value = oVal; }

    public int Int
    {
        // No conversion happens: a Value holding float 2.5 gives 0 here, and assigning Int
        // replaces whatever kind was stored before.
        get { return m_value is int? (int)m_value : 0; }
        set { m_value = value; }
    }
    public float Float
    {
        get { return m_value is float ? (float)m_value : 0.0f; }
        set { m_value = value; }
    }
    public double Double
    {
        get { return m_value is double ? (double)m_value : 0.0; }
        set { m_value = value; }
    }
    public string String
    {
        get { return m_value is string ? (string)m_value : string.Empty; }
        set { m_value = value; }
    }
    public object Object
    {
        get { return m_value; }
    }

    public bool IsString() { return m_value is string; }
    public bool IsInt()    { return m_value is int; }
    public bool IsDouble() { return m_value is double; }
    public bool IsFloat()  { return m_value is float; }

    public override string ToString()
    {
        return m_value.ToString();
    }
}

[System.Serializable]
public class AnalyticsEvent
{
    /// <summary>
    /// Bit flags combined into AnalyticsEventDeclaration.m_usageFlags: UseTransportFile is 1,
    /// UseTransportFlurry 2 and UseTransportDeltaDNA 4, so UseAll is 7.
    /// </summary>
    public static int UseTransportFile = (1 << 0);
    public static int UseTransportFlurry = (1 << 1);
    public static int UseTransportDeltaDNA = (1 << 2);
    public static int UseAll = (UseTransportFile | UseTransportFlurry | UseTransportDeltaDNA);

    public double   m_timestamp;
    public Statistics.EventOpType m_type;
    public List<Value> m_params = new List<Value>();

    public AnalyticsEventDeclaration Declaration
    {
        // Looked up again on every access, so it needs AnalyticsManager.Instance to exist and to
        // know m_type.
        get { return AnalyticsManager.Instance.GetEventDeclaration(m_type); }
    }

    public void AddParam (int iVal) { m_params.Add (new Value (iVal)); }
    public void AddParam (float fVal) { m_params.Add (new Value (fVal)); }
    public void AddParam (double val) { m_params.Add (new Value (val)); }
    public void AddParam (string strVal) { m_params.Add (new Value (strVal)); }
    /// <summary>
    /// AddParams routes every element here, and a boxed value keeps its runtime type, so an int
    /// passed inside an object array still reports IsInt.
    /// </summary>
    public void AddParam (object oVal) { m_params.Add (new Value (oVal)); }
    public void AddParams (object [] values)
    {
        if (values != null)
        {
            int iCount = values.Length;
            for (int i = 0; i < iCount; ++i)
            {
                AddParam (values [i]);
            }
        }
    }

    public string GetParamName(int index)
    {
        return Declaration.m_paramNameList[index];
    }
    public object GetParamValue(int index)
    {
        return m_params[index].Object;
    }

    public void DebugDump()
    {
        Debug.Log ("AnalyticsManager.DebugDump: " + ToString ());
	}

    /// <summary>
    /// Pairs the i-th parameter with the i-th declared name, and parameters beyond the name list
    /// get a single space as key. For a declaration named E with names Map and Time and params m1
    /// and 12.5, the result is "E": {"Map": "m1", "Time": "12.5" }.
    /// </summary>
    public override string ToString()
    {
        AnalyticsEventDeclaration decl = AnalyticsManager.Instance.GetEventDeclaration(m_type);

        string result = "\"" + decl.m_name + "\": {";

        int iParamCount = m_params.Count;
        int iParamNames = decl.m_paramNameList.Count;
        for (int i = 0; i < iParamCount; ++i)
        {
            result += string.Format("\"{0}\": \"{1}\"{2}",
                                    ((i < iParamNames) ? decl.m_paramNameList[i] : " "),
                                    m_params[i].ToString(),
                                    ((i < (iParamCount - 1)) ? ", " : " "));
        }
        result += "}";
        return result;
    }
}

public class AnalyticsEventDeclaration
{
    public Statistics.EventOpType m_type;
    public string m_name;
    public List<string> m_paramNameList = new List<string>();
    public int m_usageFlags;

    public AnalyticsEventDeclaration(Statistics.EventOpType eEventType, int usageFlags, params string[] paramNames)
    {
        m_type = eEventType;
        m_usageFlags = usageFlags;
        // The name is the enum member's identifier, and ToString and the transports use it as the
        // event name.
        m_name = System.Enum.GetName(typeof(Statistics.EventOpType), m_type);

        foreach (string p in paramNames)
        {
            m_paramNameList.Add (p);
        }
    }
}
