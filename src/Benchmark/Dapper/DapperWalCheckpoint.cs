/*
 * Measures inserting 10,000 records in 500-row transactions under SQLite's automatic checkpointing
 * versus checkpointing by hand. Each Strategy value gets its own database file, named from the
 * enum and used by both setup and cleanup. For ManualCheckpoint, setup turns automatic checkpoints
 * off on this connection. Each measured run then ends with an explicit TRUNCATE checkpoint, so its
 * cost is included in the timing.
 */
using BenchmarkDotNet.Attributes;
using Dapper;
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Pragma")]
public class DapperWalCheckpoint : DapperBenchmarkBase
{
    private const string Sql = "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)";
    private const int BatchSize = 500;
    private const int Lenght = 10_000;
    private SqliteDbFactory factory = null!;
    private SqliteConnection connection = null!;
    private List<PessoaBanco> pessoas = null!;

    [Params(CheckpointStrategy.AutoCheckpoint, CheckpointStrategy.ManualCheckpoint)]
    public CheckpointStrategy Strategy { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        (factory, connection) = CreateConnection($"DapperWalCheckpoint_{Strategy}.db", SqliteOptions.Default);
        CreatePessoaTable(connection);
        pessoas = CreatePessoas(Lenght, seed: 1);

        if (Strategy == CheckpointStrategy.ManualCheckpoint)
        {
            // A value of 0 disables automatic checkpoints, so no checkpoint runs until the one at
            // the end of InsertInBatches.
            connection.Execute("PRAGMA wal_autocheckpoint = 0;");
        }
    }

    [IterationSetup]
    public void IterationSetup() => TruncatePessoaTable(connection);

    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(factory, connection, $"DapperWalCheckpoint_{Strategy}.db");

    [Benchmark]
    public int InsertInBatches()
    {
        var total = 0;
        for (var start = 0; start < pessoas.Count; start += BatchSize)
        {
            // Math.Min clips the final batch; with 10,000 rows and BatchSize 500 there are exactly
            // 20 full batches.
            var end = Math.Min(start + BatchSize, pessoas.Count);
            using SqliteTransaction transaction = connection.BeginTransaction();
            for (var i = start; i < end; i++)
            {
                total += connection.Execute(Sql, pessoas[i], transaction);
            }

            transaction.Commit();
        }

        if (Strategy == CheckpointStrategy.ManualCheckpoint)
        {
            // TRUNCATE copies WAL content into the database and then truncates the WAL file to
            // zero bytes.
            connection.Execute("PRAGMA wal_checkpoint(TRUNCATE);");
        }

        return total;
    }
}
