// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.Database.DataAccess;
using Solribex.Infraestrutura.Database.Sqlite.DataAccess;
using Solribex.Infraestrutura.Dependency;

namespace Solribex.Infraestrutura.Database.Sqlite.Microsoft.DependencyInversion;

/// <summary>
/// Registers a SQLite file database: the EnvironmentBasedSqliteFilePathFactory, and the
/// ConnectionManager over the SqliteConnectionStringBuilder the app registers (made on first
/// resolve). With recreate, the file and its "-wal", "-shm" and "-journal" companions are deleted
/// first; writeAheadLog puts the file in WAL journal mode; pooling keeps closed connections for
/// reuse. The file sits where the app's connection string says, on desktop and mobile alike.
/// </summary>
public class FileSqliteContainerBuilder : ImmutableContainerBuilder
{
    public FileSqliteContainerBuilder(bool mobile, bool recreate = false, bool writeAheadLog = false, bool pooling = false)
        : base(GetRegistrations(recreate, writeAheadLog, pooling))
    {
    }

    private static IEnumerable<ContainerRegistration> GetRegistrations(bool recreate, bool writeAheadLog, bool pooling)
    {
        yield return CreateSingleton(new EnvironmentBasedSqliteFilePathFactory());
        yield return CreateSingleton(container =>
        {
            var builder = new SqliteConnectionStringBuilder(container.Resolve<SqliteConnectionStringBuilder>().ConnectionString) { Pooling = pooling };
            var connectionString = builder.ToString();
            if (recreate)
            {
                SqliteConnection.ClearAllPools();
                foreach (var suffix in new[] { "", "-wal", "-shm", "-journal" })
                    File.Delete(builder.DataSource + suffix);
            }
            if (writeAheadLog)
            {
                using var connection = new SqliteConnection(connectionString);
                connection.Open();
                using var command = connection.CreateCommand();
                command.CommandText = "PRAGMA journal_mode = WAL";
                command.ExecuteNonQuery();
            }
            return new ConnectionManager(() => new SqliteConnection(connectionString));
        });
    }
}
