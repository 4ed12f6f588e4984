using System;
using System.Xml.Serialization;

/// <summary>
/// Wrapper over a struct array. Count and the indexer throw if Rows is null.
/// </summary>
public class DataTable<T> where T : struct
{
    public T[] Rows;

    /// access row number
    /// <param name="index">index numnber</param> 
    /// <returns>content index number's row.</returns>
    public T this[int index]
    {
        get { return this.Rows[index]; }
        set { this.Rows[index] = value; }
    }

    /// defines the number of rows
    public int Count
    {
        get { return this.Rows.Length; }
    }
    
    /// Whether data rows exist.
    /// <param name="table">Argument of tiem table</param>
    /// <returns> Whether data rows exist.</returns>
    public static implicit operator bool(DataTable<T> table)
    {
        // This lets "if (table)" test for both a null table and null Rows.
        return table == null || table.Rows == null ? false : true;
    }

    /// Convert to T-array types
    /// <param name="table">Argument of tiem table</param>
    /// <returns> T-array types.</returns>
    public static implicit operator T[](DataTable<T> table)
    {
        // This returns the same array, not a copy. It throws on a null table.
        return table.Rows;
    }

    /// Assign a value to the DataTable.
    /// <param name="table">Argument of tiem table</param>
    /// <returns>Create instance of struct and Assign a value to the class.</returns>
    public static implicit operator DataTable<T>(T[] rows)
    {
        return new DataTable<T> { Rows = rows };
    }
}

/// <summary>
/// Closed type over QuestContent rows.
/// </summary>
[Serializable]
public class MyQuestTable : DataTable<QuestContent>
{
}
