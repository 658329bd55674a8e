// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using System.Data;
using System.Data.Common;
using Solribex.Infraestrutura.Database.DataAccess;
using Solribex.Infraestrutura.Database.DataMapping;
using Solribex.Infraestrutura.Database.DataTransfer;
using Solribex.Infraestrutura.Database.Sql;

namespace Solribex.Infraestrutura.Database.RepositoryServicing.Factories;

/// <summary>
/// Base of the factories: each one builds, from the model's table mapping, the SQL (SQLite dialect)
/// of one operation, with every value passed as a parameter, and wraps it in a RepositoryQuery.
/// </summary>
public abstract class SqlFactory<T>(TableMappingProvider<T> mappingProvider, ConnectionManager connections)
{
    protected IndexedTableMapping Mapping => mappingProvider.Mapping;

    /// <summary>
    /// The table name, qualified by its schema when it has one.
    /// </summary>
    protected string Table => (Mapping.Schema is { } schema ? SqlText.Quote(schema) + "." : "") + SqlText.Quote(Mapping.Name);

    protected string ColumnList => string.Join(", ", Mapping.Columns.Select(c => SqlText.Quote(c.Name)));

    /// <summary>
    /// A query whose request becomes SQL text plus parameters, run as a command by run.
    /// </summary>
    protected RepositoryQuery<TRequest, TResult> Query<TRequest, TResult>(
        Func<TRequest, List<DbParameterDefinition>, string> sql,
        Func<DbCommand, CancellationToken, Task<TResult>> run)
        => new((request, context) => connections.Run(context, async provider =>
        {
            List<DbParameterDefinition> parameters = [];
            using var command = provider.CreateCommand(sql(request, parameters), parameters);
            return await run(command, provider.Context.WorkCanceled).NoSync();
        }));

    protected RepositoryQuery<TRequest, int> NonQuery<TRequest>(Func<TRequest, List<DbParameterDefinition>, string> sql)
        => Query(sql, (command, cancellationToken) => command.ExecuteNonQueryAsync(cancellationToken));

    protected RepositoryQuery<TRequest, bool> Exists<TRequest>(Func<TRequest, List<DbParameterDefinition>, string> where)
        => Query<TRequest, bool>((request, parameters) => "SELECT EXISTS (SELECT 1 FROM " + Table + " WHERE " + where(request, parameters) + ")",
            async (command, cancellationToken) => Convert.ToInt64(await command.ExecuteScalarAsync(cancellationToken).NoSync()) != 0);

    /// <summary>
    /// Reads every row the command returns through the adapter.
    /// </summary>
    protected static async Task<List<T>> Read(DbCommand command, DatabaseToObjectAdapter<T> adapter, CancellationToken cancellationToken)
    {
        using var reader = await command.ExecuteReaderAsync(cancellationToken).NoSync();
        var mapped = new MappedDbDataReader(reader);
        List<T> items = [];
        while (await reader.ReadAsync(cancellationToken).NoSync())
            items.Add(adapter.FromDataReader(mapped));
        return items;
    }

    protected static string SqlType(DbType type) => type switch
    {
        DbType.Boolean or DbType.Byte or DbType.SByte or DbType.Int16 or DbType.Int32 or DbType.Int64
            or DbType.UInt16 or DbType.UInt32 or DbType.UInt64 => "INTEGER",
        DbType.Single or DbType.Double or DbType.Decimal or DbType.Currency or DbType.VarNumeric => "REAL",
        DbType.Binary or DbType.Object => "BLOB",
        _ => "TEXT",
    };
}

/// <summary>
/// CREATE TABLE IF NOT EXISTS with the mapped columns and key.
/// </summary>
public class CreateTableIfNotExistsFactory<T>(TableMappingProvider<T> mappingProvider, ConnectionManager connections)
    : SqlFactory<T>(mappingProvider, connections)
{
    public RepositoryQuery<ValueTuple, int> Create() => NonQuery<ValueTuple>((_, _) =>
        "CREATE TABLE IF NOT EXISTS " + Table + " (" +
        string.Join(", ", Mapping.Columns.Select(c => SqlText.Quote(c.Name) + " " + SqlType(c.DbType) + (c.AllowsNullable ? "" : " NOT NULL"))) +
        (Mapping.PrimaryKey.Count == 0 ? "" : ", PRIMARY KEY (" + string.Join(", ", Mapping.PrimaryKey.Select(SqlText.Quote)) + ")") + ")");
}

/// <summary>
/// CREATE [UNIQUE] INDEX IF NOT EXISTS for each mapped index; nothing when there is none.
/// </summary>
public class CreateTableIndexesFactory<T>(TableMappingProvider<T> mappingProvider, ConnectionManager connections)
    : SqlFactory<T>(mappingProvider, connections)
{
    public RepositoryQuery<ValueTuple, int> Create() => Mapping.Indexes.Count == 0
        ? new((_, _) => Task.FromResult(0))
        : NonQuery<ValueTuple>((_, _) => string.Concat(Mapping.Indexes.Select(i =>
            "CREATE " + (i.Unique ? "UNIQUE " : "") + "INDEX IF NOT EXISTS " +
            (Mapping.Schema is { } schema ? SqlText.Quote(schema) + "." : "") + SqlText.Quote(i.Name) +
            " ON " + SqlText.Quote(Mapping.Name) + " (" +
            string.Join(", ", i.Columns.Select(c => SqlText.Quote(c.Column) +
                (c.Collation is null ? "" : " COLLATE " + SqlText.Quote(c.Collation)) +
                SqlText.Order(c.Order) + (c.NullsLast ? " NULLS LAST" : ""))) + ");")));
}
