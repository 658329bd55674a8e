/*
 * Measures Dapper inserts into Pessoa inside a single transaction, optionally forcing a Gen-0
 * collection every CollectEvery rows, with CollectEvery 0 as the control. Setup opens the
 * connection and builds Lenght records once. TruncatePessoaTable runs before every iteration, so
 * each measured pass starts from the same table state.
 */
using BenchmarkDotNet.Attributes;
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase36")]
public class DapperGcCollectStrategy : DapperBenchmarkBase
{
    private SqliteConnection connection = null!;
    private List<PessoaBanco> pessoas = null!;

    [Params(200, 2000)]
    public int Lenght { get; set; }

    /// <summary>
    /// Forces a Gen-0 collection every N inserts; 0 = never (control).
    /// </summary>
    [Params(0, 200)]
    public int CollectEvery { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        (_, connection) = CreateConnection(
            "DGC_sweep.db",
            SqliteOptions.Default with { Profile = SqlitePragmaProfile.Reset, Name = "gc_collect" });
        CreatePessoaTable(connection);
        pessoas = CreatePessoas(Lenght, seed: 1);
    }

    [IterationSetup]
    public void IterationSetup() => TruncatePessoaTable(connection);

    [Benchmark]
    public int InsertWithGcCollect()
    {
        var total = 0;
        using SqliteTransaction transaction = connection.BeginTransaction();
        for (var i = 0; i < pessoas.Count; i++)
        {
            // global:: is needed because, inside this namespace, a bare Dapper would resolve to
            // the enclosing Benchmark.Dapper namespace instead of the library.
            total += global::Dapper.SqlMapper.Execute(connection,
                "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)",
                pessoas[i], transaction);

            // i > 0 skips row 0. With Lenght 2000 and CollectEvery 200, collections run at i =
            // 200, 400 … 1800, nine in all; with Lenght 200, none run.
            if (CollectEvery > 0 && i > 0 && i % CollectEvery == 0)
            {
                // Non-blocking so the cost shows as the GC pressure it causes rather
                // than the stall itself getting measured.
                GC.Collect(0, GCCollectionMode.Forced, blocking: false);
            }
        }

        transaction.Commit();
        return total;
    }
}
