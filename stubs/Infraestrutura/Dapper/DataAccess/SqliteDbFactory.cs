// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Dapper;
using Microsoft.Data.Sqlite;

namespace Solribex.Infraestrutura.Dapper.DataAccess;

/// <summary>
/// Works out where a database file goes when no directory is given: the working directory, or on
/// mobile the application's data folder.
/// </summary>
public sealed class SqliteFilePathFactory(bool mobile)
{
    public string BaseDirectory { get; } = mobile
        ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "APPBenchmark")
        : Environment.CurrentDirectory;

    public string FullPath(string database, string? dir) => Path.Combine(dir ?? BaseDirectory, database);
}

/// <summary>
/// Prepares database files and opens connections with the pooling, cache mode and PRAGMAs of its options.
/// </summary>
public sealed class SqliteDbFactory(SqliteFilePathFactory pathFactory, SqliteOptions options)
{
    public SqliteOptions Options { get; } = options;

    /// <summary>
    /// Creates the folder of the file; with recreate, deletes the file and its -wal, -shm and
    /// -journal companions. In-memory databases have no file and are left alone.
    /// </summary>
    public void PrepareDatabaseFile(string database, bool recreate, string? dir)
    {
        if (IsInMemory(database)) return;
        var path = pathFactory.FullPath(database, dir);
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        if (!recreate) return;
        foreach (var suffix in new[] { "", "-wal", "-shm", "-journal" }) File.Delete(path + suffix);
    }

    /// <summary>
    /// Opens a connection to the database and applies the PRAGMAs of the options to it.
    /// </summary>
    public SqliteConnection CreateConnection(string database, string? dir = null)
    {
        var connection = new SqliteConnection(new SqliteConnectionStringBuilder
        {
            DataSource = IsInMemory(database) ? database : pathFactory.FullPath(database, dir),
            Pooling = Options.Pooling,
            Cache = Options.Cache,
        }.ConnectionString);
        try
        {
            connection.Open();
            foreach (var pragma in Options.PragmaStatements()) connection.Execute(pragma);
            return connection;
        }
        catch
        {
            connection.Dispose();
            throw;
        }
    }

    /// <summary>The journal mode in force on the connection, e.g. "wal".</summary>
    public string ReadJournalMode(SqliteConnection connection) => connection.ExecuteScalar<string>("PRAGMA journal_mode")!;

    private static bool IsInMemory(string database) =>
        database is ":memory:" or "" || database.Contains("mode=memory", StringComparison.OrdinalIgnoreCase);
}
