// Stands in for the SQLite wrapper plug-in (SqliteDatabase, SqliteException): runs SQL on a database file under Application.persistentDataPath through Microsoft.Data.Sqlite.
using System;
using System.Collections;
using System.Threading;
using Microsoft.Data.Sqlite;
using UnityEngine;

/// <summary>
/// A handle on one database file. Each call opens the file, runs its SQL and closes it again, so what a call wrote is
/// on disk when it returns and any number of handles on the same file can be made. One statement runs at a time
/// across threads. Values come back as SQLite stores them: INTEGER as int (long if it does not fit), REAL as double,
/// TEXT as string, BLOB as byte[], NULL as null.
/// </summary>
public class SqliteDatabase
{
    /// <summary>The handle made last (null after Close of that handle).</summary>
    public static SqliteDatabase Instance;
    /// <summary>Where the wrapper writes what it does (opening, errors); null for nothing.</summary>
    public static Action<string> logDelegate;

    static readonly object s_gate = new object();

    readonly string m_connectionString;
    /// <summary>Full path of the database file.</summary>
    public readonly string path;

    /// <summary>dbName is resolved under Application.persistentDataPath (unless rooted); the file is made on first use.</summary>
    public SqliteDatabase(string dbName)
    {
        path = System.IO.Path.Combine(Application.persistentDataPath, dbName);
        m_connectionString = new SqliteConnectionStringBuilder { DataSource = path, Mode = SqliteOpenMode.ReadWriteCreate, Pooling = false }.ToString();
        Instance = this;
        Log("SqliteDatabase: " + path);
    }

    /// <summary>Runs the query (values of @p0, @p1... from args) and returns its rows, indexed by column name.</summary>
    public DataTable ExecuteQuery(string query, params object[] args)
    {
        return Run(query, args, cmd =>
        {
            DataTable table = new DataTable();
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                    table.Columns.Add(reader.GetName(i));
                while (reader.Read())
                {
                    DataRow row = new DataRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        object value = reader.GetValue(i);
                        if (value is long l && l >= int.MinValue && l <= int.MaxValue)
                            value = (int)l;
                        row[table.Columns[i]] = value is DBNull ? null : value;
                    }
                    table.Rows.Add(row);
                }
            }
            return table;
        });
    }

    /// <summary>Runs every statement of the script in turn; an open BEGIN is rolled back when one fails.</summary>
    public void ExecuteScript(string script)
    {
        ExecuteNonQuery(script);
    }

    /// <summary>Runs the statement(s) with @p0, @p1... taken from args; returns the number of rows changed.</summary>
    public int ExecuteNonQuery(string sql, params object[] args)
    {
        return Run(sql, args, cmd => cmd.ExecuteNonQuery());
    }

    /// <summary>Forgets this handle as Instance; the file itself is closed after every call already.</summary>
    public void Close()
    {
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// True while a statement runs on another thread, or another connection (another process) holds the file's write
    /// lock.
    /// </summary>
    public bool IsBusy()
    {
        if (!Monitor.TryEnter(s_gate))
            return true;
        try
        {
            using (SqliteConnection connection = new SqliteConnection(m_connectionString))
            {
                connection.Open();
                // Native calls: Microsoft.Data.Sqlite would retry a locked file until its timeout instead of answering.
                if (SQLitePCL.raw.sqlite3_exec(connection.Handle, "BEGIN IMMEDIATE") == SQLitePCL.raw.SQLITE_BUSY)
                    return true;
                SQLitePCL.raw.sqlite3_exec(connection.Handle, "ROLLBACK");
                return false;
            }
        }
        finally
        {
            Monitor.Exit(s_gate);
        }
    }

    /// <summary>Coroutine that waits, a frame at a time, until the database is no longer busy.</summary>
    public IEnumerator ProcessBusy()
    {
        while (IsBusy())
            yield return null;
        Log("SqliteDatabase: ready " + path);
    }

    /// <summary>
    /// Every call writes its changes to disk before it returns, so there is nothing left to write; with wait, first waits
    /// for a statement running on another thread.
    /// </summary>
    public static void Flush(bool wait)
    {
        if (wait)
            lock (s_gate) { }
    }

    T Run<T>(string sql, object[] args, Func<SqliteCommand, T> body)
    {
        lock (s_gate)
        {
            try
            {
                using (SqliteConnection connection = new SqliteConnection(m_connectionString))
                {
                    connection.Open();
                    using (SqliteCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = sql;
                        for (int i = 0; args != null && i < args.Length; i++)
                            cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                        // Closing the connection rolls back a transaction that a failing script left open.
                        return body(cmd);
                    }
                }
            }
            catch (Microsoft.Data.Sqlite.SqliteException e)
            {
                Log("SqliteDatabase error: " + e.Message);
                throw new global::SqliteException(e.Message, e);
            }
        }
    }

    static void Log(string message)
    {
        Action<string> log = logDelegate;
        if (log != null)
            log(message);
    }
}

/// <summary>An SQL error (syntax, constraint, I/O...) raised by SqliteDatabase; the driver's exception is InnerException.</summary>
public class SqliteException : Exception
{
    public SqliteException(string message, Exception inner) : base(message, inner) { }
}
