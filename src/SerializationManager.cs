using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Links a request id to the provider that owns it. DataProvider.Init sets dataProvider.
/// </summary>
public class DataRequestTemplate
{
    public DataRequestIdEnum id;
    public DataProvider dataProvider;
}

public class DataRequest
{
    protected DataTable dataTable;
    public DataRequestTemplate template;
    public OnRetrieveDataDelegate onRetrieveDelegate;
    public Dictionary<string, string> values;

    /// <summary>
    /// The fields are set before RunDataRequest, which may read them at once.
    /// </summary>
    public void StartRequest (DataRequestTemplate _template, Dictionary<string, string> _values, OnRetrieveDataDelegate _onRetrieveDelegate)
    {
        template = _template;
        values = _values;
        onRetrieveDelegate = _onRetrieveDelegate;
        SerializationManager.Instance.RunDataRequest(this);
    }

    public virtual void OnStart ()
    {
    }

    public virtual bool FinalizeRequest ()
    {
        return true;
    }

    public virtual void DispatchResults ()
    {
        // The callback may be null. dataTable stays null unless a subclass fills it.
        if ( onRetrieveDelegate != null )
        {
            onRetrieveDelegate(dataTable);
        }
    }
}

public abstract class DataProvider
{
    /// <summary>
    /// One slot per enum value, indexed by (int)id. Slots stay null until a subclass fills them.
    /// </summary>
    protected DataRequestTemplate[] m_requestArr = new DataRequestTemplate[Enum.GetValues(typeof(DataRequestIdEnum)).Length];

    /// <summary>
    /// Subclasses fill m_requestArr first and then call this, so each template points back to its
    /// provider. Null slots are skipped.
    /// </summary>
    public virtual void Init ()
    {
        int iSize = Enum.GetValues(typeof(DataRequestIdEnum)).Length;
        for( int i =  0; i < iSize; i++ )
        {
            if ( m_requestArr[i] != null )
            {
                m_requestArr[i].dataProvider = this;
            }
        }
    }

    public abstract void RequestData (DataRequestIdEnum requestId, Dictionary<string, string> values, OnRetrieveDataDelegate onRetrieveDelegate);
}
