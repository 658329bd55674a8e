// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.Dapper.DataAccess;
using Solribex.Infraestrutura.Dependency;

namespace Solribex.Infraestrutura.Dapper.DependencyInversion;

/// <summary>
/// Registers the open SqliteConnection the Dapper repositories take: the database file in the working
/// directory (on mobile, the application's data folder), wiped first with recreate, opened through
/// SqliteDbFactory with the default options on first resolve.
/// </summary>
public sealed class SqliteContainerRegistration(bool mobile, string database, bool recreate)
    : ImmutableContainerBuilder([CreateSingleton(_ => Open(mobile, database, recreate))])
{
    private static SqliteConnection Open(bool mobile, string database, bool recreate)
    {
        var factory = new SqliteDbFactory(new SqliteFilePathFactory(mobile), SqliteOptions.Default);
        factory.PrepareDatabaseFile(database, recreate, null);
        return factory.CreateConnection(database);
    }
}
