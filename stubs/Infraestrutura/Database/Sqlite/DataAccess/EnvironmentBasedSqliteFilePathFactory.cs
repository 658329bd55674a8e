// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex.Infraestrutura.Database.Sqlite.DataAccess;

/// <summary>
/// Places the SQLite files of the application in its folder under a root of the environment (such
/// as the application-data folder): root/Benchmark/file.
/// </summary>
public sealed class EnvironmentBasedSqliteFilePathFactory
{
    public const string ApplicationFolder = "Benchmark";

    public SqliteFilePath Create(string file, string root)
    {
        var baseDirectory = Path.Combine(root, ApplicationFolder);
        return new SqliteFilePath(baseDirectory, Path.Combine(baseDirectory, file));
    }
}

/// <summary>
/// The folder of a database file and the file's full path.
/// </summary>
public sealed record SqliteFilePath(string BaseDirectory, string FullPath);
