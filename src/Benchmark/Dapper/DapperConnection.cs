/*
 * Benchmarks how the way a SQLite connection is obtained affects cost, using one ConnectionProfile
 * per case that sets strategy, pooling, cache mode and file or in-memory storage. Setup builds
 * options from the profile and prepares the database. A separate maintenance connection then
 * creates the table and seeds SeededRows rows, and Setup picks a SqliteConnectionSource for the
 * strategy. Each benchmark rents a connection from that source per statement and returns it right
 * after, so the acquire cost is paid once per row. IterationSetup uses the maintenance connection
 * to drop rows inserted past the seeded ones.
 */
using Dapper;
using Microsoft.Data.Sqlite;
using BenchmarkDotNet.Attributes;
using Solribex.Infraestrutura.Dapper.DataAccess;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;

#pragma warning disable CS0618 // disabita o aviso de "deprecated"
namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Connection")]
public class DapperConnection : DapperBenchmarkBase
{
    private const int SeededRows = 200;

    private const string SqlInsert =
        "insert into Pessoa (Id, Nome, Email, Idade, Estado) " +
        "values (@Id, @Nome, @Email, @Idade, @Estado)";

    public static IEnumerable<ConnectionProfile> Profiles => new[]
    {
        new ConnectionProfile("SingletonPool",   SqliteConnectionStrategy.Singleton,       Pooling: true,  SqliteCacheMode.Default, InMemory: false),
        new ConnectionProfile("PerOperationPool",SqliteConnectionStrategy.PerOperation,    Pooling: true,  SqliteCacheMode.Default, InMemory: false),
        new ConnectionProfile("PerOperationNoPool",SqliteConnectionStrategy.PerOperation,  Pooling: false, SqliteCacheMode.Default, InMemory: false),
        new ConnectionProfile("PerThreadPool",   SqliteConnectionStrategy.PerThread,       Pooling: true,  SqliteCacheMode.Default, InMemory: false),
        new ConnectionProfile("SharedCache",     SqliteConnectionStrategy.PerOperation,    Pooling: true,  SqliteCacheMode.Shared,  InMemory: false),
        new ConnectionProfile("MemorySingleton", SqliteConnectionStrategy.Singleton,       Pooling: true,  SqliteCacheMode.Default,  InMemory: true),
    };

    [ParamsSource(nameof(Profiles))]
    public ConnectionProfile Profile { get; set; }

    [Params(200)]
    public int Lenght { get; set; }

    private SqliteDbFactory factory = null!;
    private SqliteConnection maintenance = null!;
    private SqliteConnectionSource source = null!;
    private List<PessoaBanco> pessoas = null!;

    private string database = null!;

    [GlobalSetup]
    public void Setup()
    {
        // Each file profile gets its own database file named after the profile, so profiles do not
        // share data.
        database = Profile.InMemory ? ":memory:" : "DapperConnection_" + Profile.Name + ".db";

        // The with expression copies the default options and overrides only the three profile
        // settings.
        var options = global::Solribex.Infraestrutura.Dapper.DataAccess.SqliteOptions.Default with
        {
            Pooling = Profile.Pooling,
            Cache = Profile.Cache,
            Name = Profile.Name,
        };

        string root = Environment.CurrentDirectory;
        factory = new SqliteDbFactory(new SqliteFilePathFactory(false), options);
        factory.PrepareDatabaseFile(database, true, root);

        maintenance = factory.CreateConnection(database, root);
        VerifyJournalMode(factory, maintenance, database);
        CreatePessoaTable(maintenance);
        
        Seed(maintenance, SeededRows, 1);

        // Insert rows start right after the seeded ones, so they never collide with the rows
        // SelectById reads.
        pessoas = CreatePessoas(Lenght, SeededRows + 1);

        // A estrategia de conexao sob teste cada uma abre a conexao do seu proprio jeito
        // via CreateConnection, apenas o singleton reaproveita a conexao de manutencao
        source = Profile.Strategy switch
        {
            SqliteConnectionStrategy.PerOperation =>
                new PerOperationSqliteConnectionSource(() => factory.CreateConnection(database, root)),

            SqliteConnectionStrategy.PerThread =>
                new ThreadLocalSqliteConnectionSource(() => factory.CreateConnection(database, root)),

            _ => new SingletonSqliteConnectionSource(maintenance),
        };
    }

    [IterationSetup]
    public void IterationSetup() =>
        maintenance.Execute("delete from Pessoa where Id > @Max", new { Max = SeededRows });

    [GlobalCleanup]
    public void Cleanup()
    {
        (source as IDisposable)?.Dispose();
        // The source is disposed first, because the singleton source wraps the maintenance
        // connection that DiscardConnection then discards.
        DiscardConnection(factory, maintenance, database, false);
    }

    [Benchmark(Baseline = true)]
    public int Insert()
    {
        int total = 0;
        foreach (PessoaBanco pessoa in pessoas)
        {
            // Rent and Return bracket every statement, so each row pays whatever the chosen source
            // does to hand out a connection.
            var connection = source.Rent();
            total += connection.Execute(SqlInsert, pessoa);
            source.Return(connection);
        }
        
        return total;
    }

    [Benchmark]
    public int SelectById()
    {
        int found = 0;
        for (int i = 1; i <= Lenght; i++)
        {
            var connection = source.Rent();

            // The Id wraps into the seeded range. With SeededRows 200, i = 1 gives Id 1, i = 200
            // gives Id 200, and i = 201 gives Id 1 again, so lookups target seeded Ids even when
            // Lenght exceeds 200.
            var row = connection.QueryFirstOrDefault<PessoaBanco>(
                "select Id, Nome, Email, Idade, Estado from Pessoa where Id = @Id", 
                new
                { 
                    Id = (i - 1) % SeededRows + 1 
                });

            source.Return(connection);
            // The connection is returned before the null check, so a missed row does not hold it.
            if (row is not null) found++;
        }

        return found;
    }

    [Benchmark]
    public int OpenClose()
    {
        int total = 0;
        for (int i = 0; i < Lenght; i++)
        {
            var connection = source.Rent();
            // select 1 yields 1 each time, so the total equals Lenght and the cost is mostly
            // connection handling.
            total += connection.ExecuteScalar<int>("select 1");
            source.Return(connection);
        }

        return total;
    }
}
