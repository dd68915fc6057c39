/*
 * The local provider fills its template table with the insert and select templates and answers
 * each request by creating a local request that runs at once. The server provider ignores
 * requests.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

public class DataProviderLocal : DataProvider 
{
    public override void Init ()
    {
        m_requestArr[(int)DataRequestIdEnum.insertUnique] = new DataRequestTemplate_InsertUnique();
        m_requestArr[(int)DataRequestIdEnum.selectSimple] = new DataRequestTemplate_SelectSimple();
        // Called after filling the table so the base loop links each template back to this
        // provider.
        base.Init();
    }

    public override void RequestData (DataRequestIdEnum requestId, Dictionary<string, string> values, OnRetrieveDataDelegate onRetrieveDelegate)
    {
        DataRequest_Local dataRequest = new DataRequest_Local();
        // The callback is invoked before RequestData returns, because the request runs
        // synchronously.
        dataRequest.StartRequest( m_requestArr[(int)requestId], values, onRetrieveDelegate );
    }
}

public class DataProviderServer : DataProvider 
{
    public override void RequestData (DataRequestIdEnum requestId, Dictionary<string, string> values, OnRetrieveDataDelegate onRetrieveDelegate)
    {
    }
}

public class SerializedCharacter
{
    public string characterId;
    public int exp;
    public int stamina;
    public double time;
    public HeroActor.HeroStatusEnum status;
}
