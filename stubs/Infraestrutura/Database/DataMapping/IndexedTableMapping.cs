// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using System.Data;

namespace Solribex.Infraestrutura.Database.DataMapping;

/// <summary>
/// The schema of one table: its columns, its key, its indexes and the groups its columns play a
/// part in. The factories build their SQL from it.
/// </summary>
public class IndexedTableMapping
{
    /// <param name="primaryKey">The key columns; when null, the identity columns are the key.</param>
    /// <param name="schema">The attached database the table lives in; when null, the main one.</param>
    public IndexedTableMapping(
        string tableName,
        IEnumerable<ColumnInfo> columns,
        IEnumerable<string>? primaryKey = null,
        IEnumerable<IndexInfo>? indexes = null,
        string? schema = null,
        TableMappingColumnGroups? groups = null)
    {
        Name = tableName;
        Columns = columns.ToArray();
        PrimaryKey = primaryKey?.ToArray() ?? Columns.Where(c => c.ColumnIsIdentity).Select(c => c.Name).ToArray();
        Indexes = indexes?.ToArray() ?? [];
        Schema = schema;
        Groups = groups ?? new TableMappingColumnGroups();
    }

    public string Name { get; }

    public IReadOnlyList<ColumnInfo> Columns { get; }

    public IReadOnlyList<string> PrimaryKey { get; }

    public IReadOnlyList<IndexInfo> Indexes { get; }

    public string? Schema { get; }

    public TableMappingColumnGroups Groups { get; }
}

/// <summary>
/// One mapped column. An identity column is part of the key; a column that is not writable is left
/// out of inserts and updates (an INTEGER key left out is numbered by the database).
/// </summary>
public sealed class ColumnInfo(string name, DbType dbType, bool columnIsIdentity = false, bool allowsNullable = true, bool isWritable = true)
{
    public string Name => name;

    public DbType DbType => dbType;

    public bool ColumnIsIdentity => columnIsIdentity;

    public bool AllowsNullable => allowsNullable;

    public bool IsWritable => isWritable;
}

/// <summary>
/// One index over the table; a unique one rejects a second row with the same values.
/// </summary>
public sealed class IndexInfo(string name, bool unique, IEnumerable<IndexColumnInfo> columns)
{
    public string Name => name;

    public bool Unique => unique;

    public IReadOnlyList<IndexColumnInfo> Columns { get; } = columns.ToArray();
}

/// <summary>
/// One column of an index, with the collation it compares by (the column's own when null), whether
/// nulls sort last, and its order.
/// </summary>
public sealed class IndexColumnInfo(string column, string? collation, bool nullsLast, SortOrder order)
{
    public string Column => column;

    public string? Collation => collation;

    public bool NullsLast => nullsLast;

    public SortOrder Order => order;
}

public enum SortOrder
{
    Ascending,
    Descending,
}

/// <summary>
/// The parts columns play in the table, such as the name column that name lookups search.
/// </summary>
public sealed class TableMappingColumnGroups
{
    public string? NameColumn { get; private set; }

    public TableMappingColumnGroups AddNameColumn(string column)
    {
        NameColumn = column;
        return this;
    }
}
