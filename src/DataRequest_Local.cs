/*
 * Runs a local request by handing the request's values to its template's Run and keeping the
 * returned table for dispatch.
 */
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

public class DataRequest_Local : DataRequest 
{
    public DataRequest_Local ()
    {
    }

    public override void OnStart ()
    {
        DataRequestTemplate_Local baseTemplate = template as DataRequestTemplate_Local;
        dataTable = baseTemplate.Run(values);
    }
}
