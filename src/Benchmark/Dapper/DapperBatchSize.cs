using BenchmarkDotNet.Attributes;

using Dapper;

using Microsoft.Data.Sqlite;

using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

/// <summary>
/// Write experiment: the rows are inserted one statement at a time, with one transaction per batch,
/// for each batch size.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Transaction")]
public class DapperBatchSize : DapperBenchmarkBase
{
    private const string Sql = "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)";

    private SqliteDbFactory factory;
    private SqliteConnection connection;
    private List<PessoaBanco> pessoas;

    [Params(1, 10, 50, 100, 500, 1000, 10000)]
    public int BatchSize { get; set; }

    [Params(10000)]
    public int Lenght { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        // one file per batch size so every parameter run starts from a known state
        (factory, connection) = CreateConnection($"DapperBatchSize_{BatchSize}.db", SqliteOptions.Default);
        CreatePessoaTable(connection);

        pessoas = CreatePessoas(Lenght);
    }

    [IterationSetup]
    public void IterationSetup() => TruncatePessoaTable(connection);

    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(factory, connection, $"DapperBatchSize_{BatchSize}.db");

    [Benchmark]
    public int InsertInBatches()
    {
        var total = 0;
        // The last batch may be shorter: with BatchSize 10000 and 10000 rows there is one
        // transaction, with BatchSize 1 there are 10000.
        for (var start = 0; start < pessoas.Count; start += BatchSize)
        {
            // Math.Min keeps the last batch from running past the list when Lenght is not a
            // multiple of BatchSize.
            var end = Math.Min(start + BatchSize, pessoas.Count);
            using var transaction = connection.BeginTransaction();
            for (var i = start; i < end; i++) total += connection.Execute(Sql, pessoas[i], transaction);
            transaction.Commit();
        }

        return total;
    }
}
