/*
 * Measures Dapper on Sqlite along three paths: synchronous calls, awaited async calls, and
 * parallel tasks that each open their own connection. Setup creates the file and the Pessoa table,
 * seeds Ids 1..Lenght, and builds the rows to insert with Ids starting at Lenght + 1. Before every
 * iteration, rows above Lenght are deleted, so inserts never hit the primary key and reads always
 * see exactly the seeded rows. The write benchmarks return the number of rows inserted; the read
 * benchmarks return the number of rows or counts they read.
 */
using BenchmarkDotNet.Attributes;

using Dapper;

using Microsoft.Data.Sqlite;

using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper.Strategies;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

/// <summary>
/// Three-way comparison, every version runs the same batched insert + the same query:
/// Sync — Execute / Query on the synchronous path
/// AsyncPure — ExecuteAsync without the NoSync bridge
/// AsyncNoSync — the same async call bridged with TaskExtensions.NoSync()
/// Putting the three side by side isolates the cost of the SynchronizationContext bridge from
/// the cost of actually running the command asynchronously on Sqlite.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Async")]
public class DapperAsync : DapperBenchmarkBase
{
    private const string Database = "DapperAsync.db";

    private const string SqlInsert =
        "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)";
    private const string SqlSelect = "select Id, Nome, Email, Idade, Estado from Pessoa where Id = @Id";

    private SqliteDbFactory factory;
    private SqliteConnection connection;
    private List<PessoaBanco> pessoas;
    /// <summary>
    /// Holds the directory captured in Setup, so each task in the concurrency benchmarks opens its
    /// own connection on the same file that CreateConnection prepared.
    /// </summary>
    private string root;

    [Params(500)]
    public int Lenght { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        root = Environment.CurrentDirectory;
        (factory, connection) = CreateConnection(Database, SqliteOptions.Default);

        CreatePessoaTable(connection);
        Seed(connection, Lenght);
        // With Lenght = 500 this yields Ids 501..1000, which sit above the seeded 1..500 and are
        // removed again by IterationSetup.
        pessoas = CreatePessoas(Lenght, Lenght + 1);
    }

    /// <summary>
    /// Keeps the seeded rows and drops everything an earlier iteration inserted, so each iteration
    /// starts from the same Lenght rows.
    /// </summary>
    [IterationSetup]
    public void IterationSetup() =>
        connection.Execute("delete from Pessoa where Id > @Max", new { Max = Lenght });

    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(factory, connection, Database);

    // Baseline
    [Benchmark(Baseline = true)]
    public int ExecuteSync()
    {
        var count = 0;
        // All rows go into one transaction with one commit. The async variants do the same, so
        // only the call path differs between them.
        using var transaction = connection.BeginTransaction();
        foreach (var pessoa in pessoas) count += connection.Execute(SqlInsert, pessoa, transaction);
        transaction.Commit();
        return count;
    }

    [Benchmark]
    public async Task<int> ExecuteAsyncPure()
    {
        var total = 0;
        using var transaction = connection.BeginTransaction();
        foreach (var pessoa in pessoas)
            total += await connection.ExecuteAsync(SqlInsert, pessoa, transaction);
        transaction.Commit();
        return total;
    }

    [Benchmark]
    public async Task<int> ExecuteAsyncNoSync()
    {
        var total = 0;
        using var transaction = connection.BeginTransaction();
        foreach (var pessoa in pessoas)
            total += await connection.ExecuteAsync(SqlInsert, pessoa, transaction).NoSync();
        transaction.Commit();
        return total;
    }

    // read — Lenght point lookups, buffered
    [Benchmark]
    public int QuerySync()
    {
        var count = 0;
        for (var id = 1; id <= Lenght; id++)
            count += connection.Query<PessoaBanco>(SqlSelect, new { Id = id }, buffered: true).Count();
        return count;
    }

    [Benchmark]
    public async Task<int> QueryAsyncPure()
    {
        var total = 0;
        for (var id = 1; id <= Lenght; id++)
        {
            var rows = await connection.QueryAsync<PessoaBanco>(SqlSelect, new { Id = id }).NoSync();
            total += rows.Count();
        }

        return total;
    }

    // ExecuteScalar — point result, no result set
    [Benchmark]
    public long ScalarSync()
    {
        long total = 0;
        for (var i = 0; i < Lenght; i++)
            total += connection.ExecuteScalar<long>("select count(*) from Pessoa");
        return total;
    }

    [Benchmark]
    public async Task<long> ScalarAsyncPure()
    {
        long total = 0;
        for (var i = 0; i < Lenght; i++) total += await connection.ExecuteScalarAsync<long>("select count(*) from Pessoa").NoSync();
        return total;
    }

    // concurrent write — one connection per task
    [Benchmark]
    [Arguments(1)]
    [Arguments(4)]
    [Arguments(16)]
    public async Task<int> WriteConcurrency(int threads)
    {
        // Integer division drops the remainder: with 500 rows and 16 threads, each task inserts 31
        // rows, 496 in total.
        var perThread = Lenght / threads;
        var tasks = Enumerable.Range(0, threads)
            .Select(t => Task.Run(() =>
            {
                var count = 0;
                // This local connection hides the shared field, so no two tasks use the same
                // connection.
                using var connection = factory.CreateConnection(Database, root);
                for (var i = 0; i < perThread; i++)
                {
                    // Task ranges do not overlap and all start above the seeded Ids. With 4
                    // threads, perThread is 125, so task 1 writes Ids 626..750.
                    var id = Lenght + 1 + t * perThread + i;
                    count += connection.Execute(
                        SqlInsert,
                        new PessoaBanco { Id = id, Nome = $"Pessoa {id}", Email = $"email_{id}@email.com", Idade = id, Estado = "SP" });
                }

                return count;
            }))
            .ToArray();

        var results = await Task.WhenAll(tasks).NoSync();
        return results.Sum();
    }

    [Benchmark]
    [Arguments(1)]
    [Arguments(4)]
    [Arguments(16)]
    public async Task<int> ReadConcurrency(int threads)
    {
        var perThread = Lenght / threads;
        var tasks = Enumerable.Range(0, threads)
            .Select(t => Task.Run(() =>
            {
                var count = 0;
                using var connection = factory.CreateConnection(Database, root);
                for (var i = 0; i < perThread; i++)
                {
                    // The modulo keeps Ids inside the seeded range 1..Lenght. With 4 threads, task
                    // 3 at i = 124 reads Id 499 % 500 + 1 = 500.
                    var id = ((t * perThread) + i) % Lenght + 1;
                    count += connection.Query<PessoaBanco>(SqlSelect, new { Id = id }, buffered: true).Count();
                }

                return count;
            }))
            .ToArray();

        var results = await Task.WhenAll(tasks).NoSync();
        return results.Sum();
    }
}
