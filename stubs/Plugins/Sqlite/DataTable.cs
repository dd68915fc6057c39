// Stands in for the SQLite wrapper plug-in's result types (DataTable, DataRow): the rows of a query, indexed by column name.
using System;
using System.Collections.Generic;

/// <summary>The result of SqliteDatabase.ExecuteQuery: column names in select order, and one DataRow per row.</summary>
public class DataTable
{
    public List<string> Columns = new List<string>();
    public List<DataRow> Rows = new List<DataRow>();
}

/// <summary>One row: the value of each column by name (names compared ignoring case, as SQLite does); null for NULL or an unknown column.</summary>
public class DataRow
{
    readonly Dictionary<string, object> m_values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

    public object this[string column]
    {
        get { object value; return m_values.TryGetValue(column, out value) ? value : null; }
        set { m_values[column] = value; }
    }
}
