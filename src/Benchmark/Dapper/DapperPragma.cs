using BenchmarkDotNet.Attributes;
using Dapper;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

/// <summary>
/// The impact of the SQLite PRAGMA profiles and of the page size on Dapper POCO inserts,
/// one command per row (autocommit) versus all rows in one transaction. Each profile and page size
/// uses its own database file.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Pragma")]
public class DapperPragma : DapperBenchmarkBase
{
    private SqliteDbFactory factory = null!;
    private Microsoft.Data.Sqlite.SqliteConnection connection = null!;
    private List<PessoaBanco> pessoas = null!;
    private const string Sql = "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)";

    [Params(200)]
    public int Lenght { get; set; }

    /// <summary>
    /// PageSize applied to the options of each profile.
    /// </summary>
    [Params(4096, 16384)]
    public int PageSize { get; set; }

    /// <summary>
    /// PRAGMA profiles, each built from SqliteOptions.Default; together with the PageSize the
    /// Name gives each database its own file.
    /// </summary>
    public static IEnumerable<SqliteOptions> Profiles =>
    [
        SqliteOptions.Default with { Profile = SqlitePragmaProfile.Safe, Name = "Safe" },
        SqliteOptions.Default with { Profile = SqlitePragmaProfile.Balanced, Name = "Balanced" },
        SqliteOptions.Default with { Profile = SqlitePragmaProfile.Fast, Name = "Fast" },
        SqliteOptions.Default with { Profile = SqlitePragmaProfile.Extreme, Name = "Extreme" },
    ];

    [ParamsSource(nameof(Profiles))]
    public SqliteOptions Profile { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        var options = this.Profile with
        {
            PageSize = this.PageSize,
            Name = $"{this.Profile.Name}_{this.PageSize}",
        };
        (this.factory, this.connection) = CreateConnection($"DapperPragma_{options.Name}.db", options);
        CreatePessoaTable(this.connection);
        // Lenght rows are created, and both methods insert them all, so their times compare.
        this.pessoas = CreatePessoas(this.Lenght);
    }

    [IterationSetup]
    public void IterationSetup() => TruncatePessoaTable(this.connection);

    /// <summary>
    /// Builds the same file name that Setup made from options.Name, so the file removed is the one
    /// that was created.
    /// </summary>
    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(this.factory, this.connection, $"DapperPragma_{this.Profile.Name}_{this.PageSize}.db");

    [Benchmark(Baseline = true)]
    public int InsertAutocommit()
    {
        var total = 0;
        for (var i = 0; i < this.Lenght; i++)
        {
            total += this.connection.Execute(Sql, this.pessoas[i]);
        }

        return total;
    }

    [Benchmark]
    public int InsertBatch()
    {
        var total = 0;
        using var transaction = this.connection.BeginTransaction();
        // InsertBatch writes the same Lenght rows as InsertAutocommit, in one transaction.
        foreach (var pessoa in this.pessoas)
        {
            total += this.connection.Execute(Sql, pessoa, transaction);
        }

        transaction.Commit();
        return total;
    }
}
