using BenchmarkDotNet.Attributes;
using Dapper;
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper.Strategies;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

/// <summary>
/// Sweep of every insert strategy over every SQLite PRAGMA profile, with a single transaction
/// or one commit per command.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep")]
public class DapperMassiveSweep : DapperBenchmarkBase
{
    private SqliteDbFactory factory = null!;
    private Microsoft.Data.Sqlite.SqliteConnection connection = null!;
    private List<PessoaBanco> pessoas = null!;
    private string dbName = null!;

    /// <summary>
    /// PRAGMA profiles applied to the connection, each built from SqliteOptions.Default.
    /// </summary>
    public static IEnumerable<SqliteOptions> PragmaProfiles =>
    [
        // Each profile carries its Name, so the results show the label of each PRAGMA profile.
        SqliteOptions.Default with { Profile = SqlitePragmaProfile.Default, Name = "Default" },
        SqliteOptions.Default with { Profile = SqlitePragmaProfile.Safe, Name = "Safe" },
        SqliteOptions.Default with { Profile = SqlitePragmaProfile.Balanced, Name = "Balanced" },
        SqliteOptions.Default with { Profile = SqlitePragmaProfile.Fast, Name = "Fast" },
        SqliteOptions.Default with { Profile = SqlitePragmaProfile.Extreme, Name = "Extreme" },
    ];

    /// <summary>
    /// All the insert strategies measured over all the PRAGMA profiles.
    /// </summary>
    public static IEnumerable<PessoaInserter> Inserters =>
    [
        new LoopInserter(),          // REFERENCE — 1 execute per row
        new SyncInserter(),
        new PreparedInserter(),
        new RawStatementInserter(),
        new MultiValuesInserter(50), // INSERT multi-rows com 50 linhas por comando
        new MultiValuesInserter(199),// INSERT multi-rows com 199 linhas por comando
    ];

    [Benchmark(Baseline = true)]
    public int Insert()
    {
        // One: a single transaction for all the inserts, run by the inserter.
        // Autocommit: the inserter runs without a transaction, one commit per command.
        if (this.Transaction == TxMode.One)
        {
            // In One mode the inserter gets the transaction and commits nothing itself; the commit
            // below covers every row at once.
            using var tx = this.connection.BeginTransaction();
            // The inserter is async; blocking on GetResult keeps the benchmark synchronous so both
            // modes return a plain int.
            var result = this.Inserter.Insert(this.pessoas, this.connection, tx).GetAwaiter().GetResult();
            tx.Commit();
            return result;
        }

        // In Autocommit mode the chosen Inserter runs with no transaction, so each of its commands
        // commits on its own.
        return this.Inserter.Insert(this.pessoas, this.connection, null!).GetAwaiter().GetResult();
    }

    [GlobalSetup]
    public void Setup()
    {
        var options = this.Pragma with { Name = $"{this.Pragma.Name}_{this.Inserter.Name}_{this.Transaction}" };
        // The file name uses the ordinal hash of that name in 8 hex digits; two combinations with
        // the same hash would share a file.
        this.dbName = $"DapperSweep_{options.Name.GetHashCode(StringComparison.Ordinal):X8}.db";
        (this.factory, this.connection) = CreateConnection(this.dbName, options);
        CreatePessoaTable(this.connection);
        this.pessoas = CreatePessoas(this.Lenght);
    }

    [IterationSetup]
    public void IterationSetup() => TruncatePessoaTable(this.connection);

    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(this.factory, this.connection, this.dbName);

    [Params(200)]
    public int Lenght { get; set; }

    [ParamsSource(nameof(Inserters))]
    public PessoaInserter Inserter { get; set; } = null!;

    [Params(TxMode.One, TxMode.Autocommit)]
    public TxMode Transaction { get; set; }

    [ParamsSource(nameof(PragmaProfiles))]
    public SqliteOptions Pragma { get; set; }

    public enum TxMode
    {
        One,         // a single transaction for all
        Autocommit,  // per command
    }
}
