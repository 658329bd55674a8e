using BenchmarkDotNet.Attributes;
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.Dapper.DataAccess;
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper.Strategies;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper","Sweep","Pragma")]
public class DapperPragmaSweep : DapperBenchmarkBase
{
    private const string SqlInsert = "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)";

    private SqliteDbFactory factory = null!;
    private SqliteConnection connection = null!;
    private List<Infraestrutura.PessoaBanco> pessoas = null!;

    [Params("OFF","NORMAL","FULL")] public string Synchronous { get; set; } = null!;
    [Params("wal","memory","off")] public string JournalMode { get; set; } = null!;
    [Params(200)] public int Lenght { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        var opts = SqliteOptions.Default with { Profile = SqlitePragmaProfile.Default, Synchronous = Synchronous, JournalMode = JournalMode, Name = Synchronous + "_" + JournalMode };
        (factory, connection) = CreateConnection($"DPS_{Synchronous}_{JournalMode}.db", opts, deleteExisting: false);
        CreatePessoaTable(connection);
        pessoas = CreatePessoas(Lenght, seed: 1);
    }

    [IterationSetup]
    public void IterationSetup() => TruncatePessoaTable(connection);

    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(factory, connection, $"DPS_{Synchronous}_{JournalMode}.db", deleteDatabase: false);

    [Benchmark(Baseline = true)]
    public int InsertRawOne()
    {
        using var tx = connection.BeginTransaction();
        // Blocks on the asynchronous inserter, so the measured time includes the whole insert.
        var total = new RawStatementInserter().Insert(pessoas, connection, tx).GetAwaiter().GetResult();
        tx.Commit();
        return total;
    }

    [Benchmark]
    public int InsertAutocommit()
    {
        // No transaction is opened, so each Execute call commits its own row and the total counts
        // the affected rows.
        var total = 0;
        foreach (var p in pessoas)
            total += global::Dapper.SqlMapper.Execute(connection, SqlInsert, p);
        return total;
    }
}
