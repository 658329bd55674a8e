// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Microsoft.Data.Sqlite;

namespace Solribex.Infraestrutura.Dapper.DataAccess;

/// <summary>How connections are handed out: one shared, one per operation or one per thread.</summary>
public enum SqliteConnectionStrategy
{
    Singleton,
    PerOperation,
    PerThread,
}

/// <summary>Hands out an open connection for an operation and takes it back afterwards.</summary>
public interface SqliteConnectionSource
{
    SqliteConnection Rent();

    void Return(SqliteConnection connection);
}

/// <summary>A new connection per operation, disposed (back to the pool, with pooling) on return.</summary>
public sealed class PerOperationSqliteConnectionSource(Func<SqliteConnection> factory) : SqliteConnectionSource
{
    public SqliteConnection Rent() => factory();

    public void Return(SqliteConnection connection) => connection.Dispose();
}

/// <summary>One connection per thread, made on its first rent and kept until the source is disposed.</summary>
public sealed class ThreadLocalSqliteConnectionSource(Func<SqliteConnection> factory) : SqliteConnectionSource, IDisposable
{
    private readonly ThreadLocal<SqliteConnection> connections = new(factory, trackAllValues: true);

    public SqliteConnection Rent() => connections.Value!;

    public void Return(SqliteConnection connection)
    {
    }

    public void Dispose()
    {
        foreach (var connection in connections.Values) connection.Dispose();
        connections.Dispose();
    }
}

/// <summary>The same connection for every operation; its owner disposes it.</summary>
public sealed class SingletonSqliteConnectionSource(SqliteConnection connection) : SqliteConnectionSource
{
    public SqliteConnection Rent() => connection;

    public void Return(SqliteConnection connection)
    {
    }
}
