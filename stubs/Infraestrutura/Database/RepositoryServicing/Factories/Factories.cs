// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Infraestrutura.Database.DataAccess;
using Solribex.Infraestrutura.Database.DataMapping;
using Solribex.Infraestrutura.Database.DataTransfer;
using Solribex.Infraestrutura.Database.Sql;

namespace Solribex.Infraestrutura.Database.RepositoryServicing.Factories;

/// <summary>
/// Whether a row with the identity's key exists.
/// </summary>
public class ExistsFactory<T, TId>(TableMappingProvider<T> mappingProvider, ObjectToDatabaseAdapter<TId> identityAdapter, ConnectionManager connections)
    : SqlFactory<T>(mappingProvider, connections)
{
    public RepositoryQuery<TId, bool> Create()
        => Exists<TId>((id, parameters) => SqlText.Equalities(identityAdapter.ToDbParameters(id), parameters, " AND "));
}

/// <summary>
/// Whether a row has the given value in the mapping's name column.
/// </summary>
public class NameExistsFactory<T>(TableMappingProvider<T> mappingProvider, ConnectionManager connections)
    : SqlFactory<T>(mappingProvider, connections)
{
    public RepositoryQuery<string, bool> Create()
    {
        var column = Mapping.Groups.NameColumn ?? throw new InvalidOperationException($"Table '{Mapping.Name}' has no name column.");
        return Exists<string>((name, parameters) => SqlText.Quote(column) + " = " + SqlText.Add(parameters, name));
    }
}

/// <summary>
/// Counts the rows matching the request's criteria (all of them with an empty collection).
/// </summary>
public class CountAllFactory<T>(TableMappingProvider<T> mappingProvider, ConnectionManager connections)
    : SqlFactory<T>(mappingProvider, connections)
{
    public RepositoryQuery<CountAllByCriteriaRequest, long> Create()
        => Query<CountAllByCriteriaRequest, long>((request, parameters) => "SELECT COUNT(*) FROM " + Table + request.Criteria.ToWhere(parameters),
            async (command, cancellationToken) => Convert.ToInt64(await command.ExecuteScalarAsync(cancellationToken).NoSync()));
}

/// <summary>
/// The count factory, with criteria built per call.
/// </summary>
public class CountAllByDynamicCriteriaFactory<T>(TableMappingProvider<T> mappingProvider, ConnectionManager connections)
    : CountAllFactory<T>(mappingProvider, connections);

/// <summary>
/// Inserts one row with the model's values (for its writable columns).
/// </summary>
public class InsertOneFactory<T>(TableMappingProvider<T> mappingProvider, ObjectToDatabaseAdapter<T> adapter, ConnectionManager connections)
    : SqlFactory<T>(mappingProvider, connections)
{
    public RepositoryQuery<T, int> Create() => NonQuery<T>((value, parameters) =>
    {
        var values = Writable(Mapping, adapter.ToDbParameters(value)).ToList();
        return "INSERT INTO " + Table + " (" + string.Join(", ", values.Select(v => SqlText.Quote(v.Name))) + ") VALUES (" +
            string.Join(", ", values.Select(v => SqlText.Add(parameters, v.Value))) + ")";
    });

    internal static IEnumerable<DbParameterDefinition> Writable(IndexedTableMapping mapping, IEnumerable<DbParameterDefinition> values)
        => values.Where(v => mapping.Columns.First(c => c.Name == v.Name).IsWritable);
}

/// <summary>
/// The row with the identity's key, or null.
/// </summary>
public class FindOneFactory<T, TId>(TableMappingProvider<T> mappingProvider, ObjectToDatabaseAdapter<TId> identityAdapter, DatabaseToObjectAdapter<T> adapter, ConnectionManager connections)
    : SqlFactory<T>(mappingProvider, connections)
{
    public RepositoryQuery<TId, T?> Create()
        => Query<TId, T?>((id, parameters) => "SELECT " + ColumnList + " FROM " + Table + " WHERE " +
                SqlText.Equalities(identityAdapter.ToDbParameters(id), parameters, " AND ") + " LIMIT 1",
            async (command, cancellationToken) => (await Read(command, adapter, cancellationToken).NoSync()).FirstOrDefault());
}

/// <summary>
/// One page of the rows matching the request's criteria. The list holds the page's rows plus the
/// first row of the next page when there is one, which tells the caller the page is not the last.
/// </summary>
public class FindAllFactory<T>(TableMappingProvider<T> mappingProvider, DatabaseToObjectAdapter<T> adapter, ConnectionManager connections)
    : SqlFactory<T>(mappingProvider, connections)
{
    public RepositoryQuery<FindAllWithCriteriaRequest, IReadOnlyList<T>> Create()
        => Query<FindAllWithCriteriaRequest, IReadOnlyList<T>>((request, parameters) =>
                "SELECT " + ColumnList + " FROM " + Table + request.Criteria.ToWhere(parameters) + " ORDER BY " +
                (request.Sort is { } sort ? SqlText.Quote(sort.Column) + SqlText.Order(sort.Order)
                    : string.Join(", ", (Mapping.PrimaryKey.Count > 0 ? Mapping.PrimaryKey : ["rowid"]).Select(SqlText.Quote))) +
                " LIMIT " + SqlText.Add(parameters, request.TamanhoPagina + 1) +
                " OFFSET " + SqlText.Add(parameters, (long)request.NumeroPagina * request.TamanhoPagina),
            async (command, cancellationToken) => await Read(command, adapter, cancellationToken).NoSync());
}

/// <summary>
/// The find-all factory, with criteria built per call.
/// </summary>
public class FindAllWithDynamicCriteriaFactory<T>(TableMappingProvider<T> mappingProvider, DatabaseToObjectAdapter<T> adapter, ConnectionManager connections)
    : FindAllFactory<T>(mappingProvider, adapter, connections);

/// <summary>
/// Updates the writable columns of the row with the model's key.
/// </summary>
public class UpdateOneFactory<T>(TableMappingProvider<T> mappingProvider, ObjectToDatabaseAdapter<T> adapter, ConnectionManager connections)
    : SqlFactory<T>(mappingProvider, connections)
{
    public RepositoryQuery<T, int> Create() => NonQuery<T>((value, parameters) =>
    {
        var values = adapter.ToDbParameters(value).ToList();
        var key = values.Where(v => Mapping.PrimaryKey.Contains(v.Name)).ToList();
        return "UPDATE " + Table + " SET " +
            SqlText.Equalities(InsertOneFactory<T>.Writable(Mapping, values).Except(key), parameters, ", ") +
            " WHERE " + SqlText.Equalities(key, parameters, " AND ");
    });
}

/// <summary>
/// Deletes the row with the identity's key.
/// </summary>
public class DeleteOneFactory<T, TId>(TableMappingProvider<T> mappingProvider, ObjectToDatabaseAdapter<TId> identityAdapter, ConnectionManager connections)
    : SqlFactory<T>(mappingProvider, connections)
{
    public RepositoryQuery<TId, int> Create()
        => NonQuery<TId>((id, parameters) => "DELETE FROM " + Table + " WHERE " + SqlText.Equalities(identityAdapter.ToDbParameters(id), parameters, " AND "));
}
