/*
 * Local request templates build SQL from a dictionary of values and run it on the profile
 * database. The reserved key Table names the table. The select template lists the other keys as
 * columns. The insert template also reads PrimaryKey, deletes the row holding that key's value and
 * inserts all remaining keys as columns. SQL errors are logged instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

public class DataRequestTemplate_Local : DataRequestTemplate
{
    public double timestamp;
    public DataRequestTemplate_Local ()
    {
        // Stamped with the UTC time at which the template is built.
        timestamp = TimeManager.UtcTime;
    }

    public virtual DataTable Run (Dictionary<string, string> values)
    {
        return null;
    }
}

public class DataRequestTemplate_SelectSimple : DataRequestTemplate_Local
{
    public DataRequestTemplate_SelectSimple () : base ()
    {
    }

    public override DataTable Run (Dictionary<string, string> values)
    {
        SqliteDatabase db = SerializationManager.Instance.OpenDatabase(false);
        DataTable resultDataTable = null;
        string queryStr = "SELECT ";
        int iCount = 0;
        foreach( var kv in values )
        {
            // Example: keys Table=Heroes, HeroId and Data give SELECT HeroId, Data FROM Heroes,
            // with columns in the dictionary's enumeration order.
            if ( kv.Key != "Table" )
            {
                if ( iCount++ > 0 )
                {
                    queryStr += ", ";
                }
                queryStr += kv.Key;
            }
        }
        queryStr += " FROM " + values["Table"];
        try
        {
            resultDataTable = db.ExecuteQuery(queryStr);
        }
        catch( SqliteException e )
        {
            UnityEngine.Debug.LogError("[DB Exception]: " + e.ToString() + "\n" + queryStr);
        }
        // Null when the query failed.
        return resultDataTable;
    }
}

public class DataRequestTemplate_InsertUnique : DataRequestTemplate_Local
{
    public DataRequestTemplate_InsertUnique ()
    {
    }

    public override DataTable Run (Dictionary<string, string> values)
    {
        SqliteDatabase db = SerializationManager.Instance.OpenDatabase(false);
        string tableStr = values["Table"];
        string primaryKey = values["PrimaryKey"];
        List<KeyValuePair<string, string>> valuesList = new List<KeyValuePair<string, string>>();
        foreach( var kv in values )
        {
            if ( ( kv.Key != "Table" ) && ( kv.Key != "PrimaryKey" ) )
            {
                valuesList.Add(kv);
            }
        }
        int iCount = valuesList.Count;
        // Values are pasted in as written, so text values must already carry their SQL quotes.
        // Example: Table=Storage, PrimaryKey=ProductId, ProductId='x', Amount=3 gives BEGIN;
        // DELETE FROM Storage WHERE ProductId = 'x'; INSERT INTO Storage ( ProductId, Amount )
        // VALUES( 'x', 3 ); END;
        string queryStr = "BEGIN; DELETE FROM " + tableStr + " WHERE " + primaryKey + " = " + values[primaryKey] + "; INSERT INTO " + tableStr + " ( ";

        // insert fields
        for( int i = 0; i < iCount; i++ )
        {
            if ( i > 0 )
            {
                queryStr += ", ";
            }
            queryStr += valuesList[i].Key;
        }

        queryStr += " ) VALUES( ";
        for( int i = 0; i < iCount; i++ )
        {
            if ( i > 0 )
            {
                queryStr += ", ";
            }
            queryStr += valuesList[i].Value;
        }

        queryStr += " ); END;";

        try
        {
            db.ExecuteScript(queryStr);
        }
        catch( SqliteException e )
        {
            UnityEngine.Debug.LogError("[DB Exception]: " + e.ToString() + "\n" + queryStr);
        }
        // No table is returned, so the request's callback receives null.
        return null;
    }
}
