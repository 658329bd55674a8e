using BenchmarkDotNet.Attributes;
using Dapper;
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper.Strategies;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

/// <summary>
/// Sweep raw-statement: fronteira PInvoke pura e o <see cref="PreparedInserter"/>/<see cref="LoopInserter"/> do
/// Dapper no mesmo harness, para situar o custo do Dapper sobre a fronteira nativa.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase11")]
public class DapperRawStatementSweep : DapperBenchmarkBase
{
    private SqliteConnection connection = null!;
    private List<PessoaBanco> pessoas = null!;

    [Params(200)]
    public int Lenght { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        var options = SqliteOptions.Default with { Profile = SqlitePragmaProfile.Standard, Name = "raw_sweep" };
        (_, connection) = CreateConnection("DRS_sweep.db", options, mobile: false);
        CreatePessoaTable(connection);
        pessoas = CreatePessoas(Lenght);
    }

    /// <summary>
    /// The table is truncated before each iteration so that re-inserting the same Ids never
    /// violates the key.
    /// </summary>
    [IterationSetup]
    public void IterationSetup() => TruncatePessoaTable(connection);

    /// <summary>
    /// Fronteira PInvoke pura: insercao nativa das pessoas em uma transacao.
    /// </summary>
    [Benchmark(Baseline = true)]
    public int RawPInvoke() => InsertRawTransaction(connection, pessoas);

    /// <summary>
    /// Mesma insercao via <see cref="PreparedInserter"/>, em uma transacao.
    /// </summary>
    [Benchmark]
    public int DapperPrepared()
    {
        using var transaction = connection.BeginTransaction();
        // The inserter is async, and blocking on it keeps the benchmark synchronous; the
        // transaction is committed only after every row is written.
        int total = new PreparedInserter().Insert(pessoas, connection, transaction).GetAwaiter().GetResult();
        transaction.Commit();
        return total;
    }

    /// <summary>
    /// Mesma insercao via <see cref="LoopInserter"/>, em uma transacao.
    /// </summary>
    [Benchmark]
    public int DapperLoop()
    {
        using var transaction = connection.BeginTransaction();
        int total = new LoopInserter().Insert(pessoas, connection, transaction).GetAwaiter().GetResult();
        transaction.Commit();
        return total;
    }
}

/// <summary>
/// INSERT...RETURNING vs insert-depois-select; 200 linhas.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase11")]
public class DapperReturningClause : DapperBenchmarkBase
{
    private SqliteConnection connection = null!;
    private List<PessoaBanco> pessoas = null!;

    [Params(200)]
    public int Lenght { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        // This class gets its own file and profile name so that its Pessoa table is separate from
        // the raw sweep's.
        var options = SqliteOptions.Default with { Profile = SqlitePragmaProfile.Standard, Name = "returning" };
        (_, connection) = CreateConnection("DRC_sweep.db", options, mobile: false);
        CreatePessoaTable(connection);
        pessoas = CreatePessoas(Lenght);
    }

    [IterationSetup]
    public void IterationSetup() => TruncatePessoaTable(connection);

    /// <summary>
    /// Insere normalmente (ignorando o ID) em uma transacao e depois faz um <c>SELECT count(*)</c> na mesma conexao.
    /// </summary>
    [Benchmark(Baseline = true)]
    public int InsertThenSelect()
    {
        using var transaction = connection.BeginTransaction();
        foreach (var pessoa in pessoas) connection.Execute("insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)", pessoa, transaction);
        transaction.Commit();
        // The count runs after the commit, so it measures the committed rows: 200 on an emptied
        // table.
        return connection.ExecuteScalar<int>("SELECT count(*) FROM Pessoa");
    }

    /// <summary>
    /// Insere cada linha com RETURNING Id na mesma transacao e depois faz o mesmo <c>SELECT count(*)</c>.
    /// </summary>
    [Benchmark]
    public int InsertReturning()
    {
        using var transaction = connection.BeginTransaction();
        // The returned Id is discarded, so the timing covers only the extra cost of producing the
        // RETURNING result set.
        foreach (var pessoa in pessoas) connection.ExecuteScalar<int>("insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado) returning Id", pessoa, transaction); // RETURNING: cada linha ja traz o Id inserido direto do mesmo INSERT.
        transaction.Commit();
        return connection.ExecuteScalar<int>("SELECT count(*) FROM Pessoa");
    }
}
