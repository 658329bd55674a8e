// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Framework.Infraestrutura.IdentityGeneration;
using Solribex.Framework.Modelo;
using Solribex.Infraestrutura.Database.DataAccess;
using Solribex.Infraestrutura.Database.Sql;

namespace Solribex.Infraestrutura.Database.IdentityGeneration;

/// <summary>
/// Int32 identities from a counter per scope kept in the database (table identity_counter, made on
/// first use). Given a command provider it runs in that unit of work, else in one of its own.
/// </summary>
public sealed class DatabaseInt32IdentityGenerator(ConnectionManager connections)
{
    private const string CreateTable =
        "CREATE TABLE IF NOT EXISTS identity_counter (scope TEXT NOT NULL PRIMARY KEY, last_id INTEGER NOT NULL);";

    /// <summary>
    /// Moves the scope's counter one up and returns it; the first id of a scope is 1.
    /// </summary>
    public Task<int> NextId(IdentityScope scope, DbCommandProvider? provider, CancellationToken cancellationToken)
        => Execute(CreateTable + "INSERT INTO identity_counter (scope, last_id) VALUES (@scope, 1) " +
            "ON CONFLICT (scope) DO UPDATE SET last_id = last_id + 1 RETURNING last_id;", scope, 0, provider, cancellationToken);

    /// <summary>
    /// Raises the scope's counter to value when it is below, so NextId never hands out value again.
    /// </summary>
    public Task GoForwardTo(IdentityScope scope, int value, DbCommandProvider? provider, CancellationToken cancellationToken)
        => Execute(CreateTable + "INSERT INTO identity_counter (scope, last_id) VALUES (@scope, @value) " +
            "ON CONFLICT (scope) DO UPDATE SET last_id = max(last_id, excluded.last_id) RETURNING last_id;", scope, value, provider, cancellationToken);

    private Task<int> Execute(string sql, IdentityScope scope, int value, DbCommandProvider? provider, CancellationToken cancellationToken)
        => connections.Run(provider?.Context ?? new WorkContext(null, cancellationToken), async p =>
        {
            using var command = p.CreateCommand(sql, [new("@scope", scope.Name), new("@value", value)]);
            return Convert.ToInt32(await command.ExecuteScalarAsync(cancellationToken).NoSync());
        });
}
