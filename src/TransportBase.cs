/*
 * Routes analytics events to output transports, each identified by one usage bit. TransportBase
 * keeps only events whose declaration has that bit set, and clears them when ProcessEvents runs.
 * Init must be called first so the flag is set. TransportFile appends each event's text form as a
 * line to a log file in persistent storage. TransportFlurry formats each declared parameter into a
 * string by name, log-scaling numbers unless an override picks plain formatting or rounding down
 * to a multiple.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class TransportBase
{
    static TransportBase()
    {
        // The static constructor runs before the first use of any transport. From then on, failed
        // UnityEngine.Assertions checks throw instead of only logging.
        Assert.raiseExceptions = true;
    }

    protected List<AnalyticsEvent>  m_eventList = new List<AnalyticsEvent>();
    protected int   m_nEvents;
    protected int   m_transportFlag;

    public void Init (int transportFlag)
    {
        m_transportFlag = transportFlag;
        m_nEvents = System.Enum.GetValues (typeof (Statistics.EventOpType)).Length;
    }

    public void AddEvent (AnalyticsEvent evt)
    {
        AnalyticsEventDeclaration decl = AnalyticsManager.Instance.GetEventDeclaration(evt.m_type);
        // Every bit of this transport's flag must be present: usage 5 passes the file flag 1 but
        // not flag 2.
        if ((decl.m_usageFlags & m_transportFlag) == m_transportFlag)
        {
            m_eventList.Add (evt);
        }
    }

    /// <summary>
    /// Subclasses emit the events first and then call this to drop them, so the same events are not
    /// processed again.
    /// </summary>
    public virtual void ProcessEvents ()
    {
        m_eventList.Clear ();
    }
}

public class TransportFile : TransportBase
{
    string m_saveFileName = "/analytics.log";

    string FileName
    {
        get { return Application.persistentDataPath + m_saveFileName; }
    }

    public void Init ()
    {
        Init (AnalyticsEvent.UseTransportFile);
    }

    public override void ProcessEvents ()
    {
        string logLine = string.Empty;
        foreach (AnalyticsEvent evt in m_eventList)
        {
            // Each event becomes one CRLF-terminated line in its ToString form. The file is
            // created if missing and is not truncated here.
            logLine += evt.ToString () + "\r\n";
        }

        File.AppendAllText(FileName, logLine);
        base.ProcessEvents ();
    }
}

public class TransportFlurry : TransportBase
{
    private enum ParamFormat
    {
        NORMAL,
        LOGSCALE,
        MODULO_1,
        MODULO_2,
        MODULO_5,
        MODULO_10,
        MODULO_100,
        MODULO_1000,
        MODULO_10000,
        COUNT
    }

    //key (string) param 
    //value, the override
    static Dictionary<string, ParamFormat> PARAM_OVERRIDES =
        new Dictionary<string, ParamFormat>();

    static int[] LOG_SCALE = new int[] { 1, 10, 100, 1000, 10000, 100000 };

    static ParamFormat GetFormat(Value oValue, string sParamName)
    {
        ParamFormat format = ParamFormat.LOGSCALE;

        // On a miss, TryGetValue sets format to the enum default NORMAL, which is why the miss
        // case is reset to LOGSCALE below.
        bool bHasOverride = (PARAM_OVERRIDES.TryGetValue(sParamName, out format));

        if (!bHasOverride)
        {
            format = ParamFormat.LOGSCALE;
        }
        return format;
    }


    static string FormatParam(Value value, string sParamName)
    {
        ParamFormat format = GetFormat(value, sParamName);
        // LOGSCALE and any other value not listed fall through to log scaling.
        switch (format)
        {
            case ParamFormat.NORMAL: return FormatParamNormal(value.Object);

            case ParamFormat.MODULO_1: return FormatParamMod(value.Object, 1.0f);
            case ParamFormat.MODULO_2: return FormatParamMod(value.Object, 2.0f);
            case ParamFormat.MODULO_5: return FormatParamMod(value.Object, 5.0f);
            case ParamFormat.MODULO_10: return FormatParamMod(value.Object, 10.0f);
            case ParamFormat.MODULO_100: return FormatParamMod(value.Object, 100.0f);
            case ParamFormat.MODULO_1000: return FormatParamMod(value.Object, 1000.0f);
            case ParamFormat.MODULO_10000: return FormatParamMod(value.Object, 10000.0f);

            //default its log scale.
        }
        return FormatParamLogScale(value.Object);
    }

    /// <summary>
    /// Rounds down to the step one power of ten below the first scale entry at or above the value.
    /// So 7 stays 7, 537 becomes 500 and 250000 becomes 200000. Negatives pass the first check and
    /// stay unchanged.
    /// </summary>
    static int LogScaleInt(int iValue)
    {

        for (int i = 1; i < LOG_SCALE.Length; i++)
        {
            if (iValue <= LOG_SCALE[i])
            {
                return iValue - (iValue % LOG_SCALE[i - 1]);
            }
        }
        return iValue - (iValue % LOG_SCALE[LOG_SCALE.Length - 1]);
    }

    static string FormatParamLogScale(object value)
    {
        if (value == null)
        {
            return null;
        }

        System.Type T = value.GetType();
        if (T == typeof(int))
        {
            int iValue = (int)value;
            return LogScaleInt(iValue).ToString();
        }
        else if (T == typeof(float))
        {
            float fValue = (float)value;
            // Small magnitudes keep two decimals, so 1.234 gives "1.23". Larger ones are truncated
            // to int first, so 537.9 becomes 500.
            if (Mathf.Abs(fValue) < 2.0f)
            {
                return fValue.ToString("F2");
            }
            int iValue = (int)fValue;
            return LogScaleInt(iValue).ToString();

        }
        else if (T == typeof(double))
        {
            double dValue = (double)value;
            if (Mathf.Abs((float)dValue) < 2.0f)
            {
                return dValue.ToString("F2");
            }
            int iValue = (int)dValue;
            return LogScaleInt(iValue).ToString();
        }

        // string or other class
        return value.ToString();
    }

    static string FormatParamNormal(object value)
    {
        if (value == null)
        {
            return null;
        }
        return value.ToString();
    }

    /// <summary>
    /// Rounds toward zero to a multiple of mod: int 537 with mod 10 gives 530, and double 1234.5
    /// with mod 100 gives 1200. A non-positive mod returns the value's plain text.
    /// </summary>
    static string FormatParamMod(object value, float mod)
    {
        if (value == null)
        {
            return null;
        }

        if (mod <= 0)
        {
            return value.ToString();
        }

        System.Type T = value.GetType();
        if (T == typeof(int))
        {
            int iValue = (int)value;
            int modInt = (int)mod;

            return (iValue - (iValue % modInt)).ToString();
        }
        else if (T == typeof(float))
        {
            float fValue = (float)value;
            float modFloat = (float)mod;
            return (fValue - (fValue % modFloat)).ToString();
        }
        else if (T == typeof(double))
        {
            double dValue = (double)value;
            double modDouble = (double)mod;

            return (dValue - (dValue % modDouble)).ToString();
        }

        // string or other class
        return value.ToString();
    }

    public override void ProcessEvents ()
    {
        int iEventCount = m_eventList.Count;
        for (int i = 0; i < iEventCount; ++i)
        {
            AnalyticsEvent evt = m_eventList [i];
            AnalyticsEventDeclaration decl = evt.Declaration;

            // Events whose declaration names no parameters are skipped entirely.
            if (decl.m_paramNameList.Count <= 0)
                continue;

            if (decl.m_paramNameList.Count != evt.m_params.Count)
            {
                Debug.LogError ("Invalid Parameters for Event: " + evt.ToString ());
            }

            Dictionary<string, string> paramDict = new Dictionary<string, string>();

            paramDict.Clear();

            //do log scaling        
            for (int j = 0; j < decl.m_paramNameList.Count; j++)
            {
                // Parameters are matched to names by position. Names within one declaration must
                // be distinct, because Dictionary.Add rejects a repeated key.
                paramDict.Add(decl.m_paramNameList[j], FormatParam(evt.m_params[j], decl.m_paramNameList[j]));
            }
        }
        base.ProcessEvents ();
    }

    public void Init (string keyIos, string keyAndroid)
    {
        Init (AnalyticsEvent.UseTransportFlurry);

        // PARAM_OVERRIDES is static, so this check keeps a second Init from adding OpDate again,
        // which Dictionary.Add would reject.
        if (PARAM_OVERRIDES.Count <= 0)
        {
            PARAM_OVERRIDES.Add("OpDate", ParamFormat.NORMAL);
        }
    }
}
