/*
 * Measures Dapper inserts and reads of Pessoa rows on a SQLite file, a private in-memory database
 * and a shared-cache in-memory database, one profile per run from StorageProfiles. Setup opens the
 * profile's connection, creates and seeds the table and builds the rows to insert once.
 * IterationSetup trims rows before each iteration, and Cleanup releases whatever Setup created.
 */
using BenchmarkDotNet.Attributes;
using Dapper;
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

[BenchmarkCategory("Dapper", "Environment")]
[Config(typeof(BenchmarkConfigGc))]
public class DapperEnvironment:DapperBenchmarkBase
{
    private const string SqlInsert=
        "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)";

    private SqliteConnection? connection;
    private SqliteConnection? keepAlive;
    private global::Solribex.Infraestrutura.Dapper.DataAccess.SqliteDbFactory? factory;

    private List<PessoaBanco>? pessoas;
    
    /// <summary>
    /// The third value marks the profile whose shared in-memory database needs a keep-alive
    /// connection.
    /// </summary>
    public static IEnumerable<StorageProfile> StorageProfiles =>
    [
        new( "File",  "DapperEnvironment.db", false),
        new( "Memory", ":memory:", false),
        new( "SharedMemory", "file:DapperEnvironment?mode=memory&cache=shared", true)
    ];
    
    [ParamsSource(nameof(StorageProfiles))]public StorageProfile Storage { get; set; } = null!;
    [Params(1000)]public int Lenght { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        if(Storage.Name=="File")
        {
            (factory, connection) =
                CreateConnection(Storage.DataSource, global::Solribex.Infraestrutura.Dapper.DataAccess.SqliteOptions.Default, false);
        }
        else
        {
            var cs = new SqliteConnectionStringBuilder { DataSource = Storage.DataSource }.ConnectionString;

            // A shared-cache in-memory SQLite database is discarded when its last connection
            // closes, so keepAlive holds it open for the whole run.
            if (Storage.SharedInMemory)
            {
                keepAlive = new SqliteConnection(cs);
                keepAlive.Open();
            }

            connection = new SqliteConnection(cs);
            connection.Open();
        }
        
        CreatePessoaTable(connection);
        Seed(connection, Lenght, 1);
        
        pessoas = CreatePessoas(Lenght,Lenght+1); // fora do loop benchmark

    }

    /// <summary>
    /// Deletes every row whose Id exceeds Lenght (1000), so rows a benchmark adds above that Id do
    /// not carry into the next iteration.
    /// </summary>
    [IterationSetup]
    public void IterationSetup()
        =>connection!.Execute("delete from Pessoa where Id > @Max", new { Max = Lenght });

    [GlobalCleanup]
    public void Cleanup()
    {
        // factory is set only for the File profile, which is released through DiscardConnection
        // before returning early.
        if (factory is not null)
        {
            DiscardConnection(factory, connection, Storage.DataSource);

            return;
        }

        connection?.Close();
        connection?.Dispose();
        
        keepAlive?.Close();
        keepAlive?.Dispose();
    }
    
    [Benchmark(Baseline = true)]
    public int InsertBatch()
    {
        int total = 0;

        using var tx = connection!.BeginTransaction();

        foreach (var p in pessoas!) total += connection.Execute(SqlInsert, p, transaction: tx);

        tx.Commit();

        return total;
    }

    [Benchmark] public int ReadAll() => connection!.Query<PessoaBanco>("select Id, Nome, Email, Idade, Estado from Pessoa").Count();
        
    [Benchmark] 
    public int InsertAutocommit()
    {
        int total = 0;
        // Each insert runs without a transaction and so commits on its own; reading pessoas[0] to
        // pessoas[99] needs at least 100 items.
        for (int i = 0; i < 100; i++) total += connection!.Execute(SqlInsert, pessoas![i]);
        return total;
    }

    
}
