/*
 * Runs the same insert of Lenght rows once for each PessoaInserter strategy listed in Inserters,
 * so each strategy gets its own benchmark case. Setup builds the row list once. IterationSetup
 * empties the table before every iteration so the reused rows can be inserted again. Insert wraps
 * the strategy's call in a transaction and commits it.
 */
using Dapper;
using Microsoft.Data.Sqlite;
using BenchmarkDotNet.Attributes;
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper.Strategies;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;

#pragma warning disable CS0618 // disabita o aviso de "deprecated"
namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Command")]
public class DapperCommand : DapperBenchmarkBase
{
    private const string Database = "DapperCommand.db";

    /// <summary>
    /// Returns a new array on each read, and BenchmarkDotNet uses each element as one value of
    /// Inserter.
    /// </summary>
    public static IEnumerable<PessoaInserter> Inserters => new PessoaInserter[]
    {
        new LoopInserter(),
        new SyncInserter(),
        new EnumerableInserter(),
        new NewCommandInserter(),
        new PreparedInserter(),
        new RawStatementInserter(),
        new MultiValuesInserter(50),
        new UnionAllInserter(50),
        new NoCacheInserter()
    };

    [ParamsSource(nameof(Inserters))]
    public PessoaInserter Inserter { get; set; } = null!;

    [Params(500)]
    public int Lenght {get; set;}

    private global::Solribex.Infraestrutura.Dapper.DataAccess.SqliteDbFactory factory = null!;
    private SqliteConnection connection = null!;
    private List<PessoaBanco> pessoas = null!;

    [GlobalSetup]
    public void Setup()
    {
        (factory, connection) = CreateConnection(
            Database, global::Solribex.Infraestrutura.Dapper.DataAccess.SqliteOptions.Default, false);
        CreatePessoaTable(connection);

        // Built once and shared by every iteration and every strategy.
        pessoas = CreatePessoas(Lenght, 1);
    }

    [IterationSetup]
    public void IterationSetup() => TruncatePessoaTable(connection);

    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(factory, connection, Database, false);

    [Benchmark]
    public async Task<int> Insert()
    {
        using var transaction = connection.BeginTransaction();
        int total = await Inserter.Insert(pessoas, connection, transaction).NoSync();
        // Committing before the using disposal keeps the rows. The return value is the strategy's
        // own count.
        transaction.Commit();
        return total;
    }
}
