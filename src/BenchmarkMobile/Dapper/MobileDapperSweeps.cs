/*
 * Three BenchmarkDotNet classes each insert 200 Pessoa rows generated with seed 1 into their own
 * SQLite file, and each varies one factor: journal_mode, native statement versus a Dapper loop, or
 * the BEGIN mode. Each GlobalSetup derives its options from SqliteOptions.Default with Profile
 * None and opens a connection with deleteFile: true. It then creates the Pessoa table and builds
 * the rows, keeping both in fields that the benchmarks share. IterationSetup calls
 * TruncatePessoaTable before every iteration, and each class overrides IsMobile to true and passes
 * it to CreateConnection.
 */
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using System.Collections.Generic;

using BenchmarkDotNet.Attributes;

using Dapper;

using Microsoft.Data.Sqlite;

using Solribex.Infraestrutura.APPBenchmark.Benchmark;
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.BenchmarkMobile.Dapper;

/// <summary>
/// Sweep de PRAGMA <c>journal_mode</c> SOZINHO. Roda um banco separado por modo.
/// Também compara o insert autocommit (sem BEGIN/COMMIT manuais) para dimensioná-lo no cenário mobile.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Mobile", "Sweep", "Fase10")]
public class DapperPragmaJournalModeMobile : DapperBenchmarkBase
{
    private const string SqlInsert = "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (?, ?, ?, ?, ?)";

    /// <summary>
    /// Each mode gets its own file and option Name, so runs for different modes never share a
    /// database.
    /// </summary>
    [Params("wal", "memory", "off")]
    public string JournalMode { get; set; } = "wal";

    [Params(200)]
    public int Lenght { get; set; }

    private SqliteConnection connection = default!;

    private List<PessoaBanco> pessoas = default!;

    protected override bool IsMobile => true;

    [GlobalSetup]
    public void Setup()
    {
        SqliteOptions options = SqliteOptions.Default with
        {
            Profile = SqlitePragmaProfile.None,
            JournalMode = JournalMode,
            Name = JournalMode
        };

        (_, connection) = CreateConnection($"DJMm_{JournalMode}.db", options, IsMobile, deleteFile: true);
        CreatePessoaTable(connection);
        pessoas = CreatePessoas(Lenght, seed: 1);
    }

    [IterationSetup]
    public void IterationSetup() => TruncatePessoaTable(connection);

    /// <summary>
    /// This is the baseline, so the ratio column compares InsertAutocommit with this
    /// transaction-wrapped insert on the same connection and rows.
    /// </summary>
    [Benchmark(Baseline = true)]
    public int InsertRawOne() => InsertRawTransaction(connection, pessoas);

    [Benchmark]
    public int InsertAutocommit() => InsertAutocommit(connection, pessoas, SqlInsert);
}

/// <summary>
/// Compara o insert via statement nativo (P/Invoke) com o loop Dapper
/// numa transação, nas mesmas pragmas.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Mobile", "Sweep", "Fase11")]
public class DapperRawStatementMobile : DapperBenchmarkBase
{
    [Params(200)]
    public int Lenght { get; set; }

    private SqliteConnection connection = default!;

    private List<PessoaBanco> pessoas = default!;

    protected override bool IsMobile => true;

    [GlobalSetup]
    public void Setup()
    {
        // No parameter varies in this class, so the file name and option Name are fixed.
        SqliteOptions options = SqliteOptions.Default with
        {
            Profile = SqlitePragmaProfile.None,
            Name = "raw_mobile"
        };

        (_, connection) = CreateConnection("DRS_mobile.db", options, IsMobile, deleteFile: true);
        CreatePessoaTable(connection);
        pessoas = CreatePessoas(Lenght, seed: 1);
    }

    [IterationSetup]
    public void IterationSetup() => TruncatePessoaTable(connection);

    [Benchmark(Baseline = true)]
    public int RawPInvoke() => InsertRawTransaction(connection, pessoas);

    /// <summary>
    /// One provider transaction wraps all rows. Dapper binds each PessoaBanco's properties to the @
    /// names and runs one Execute per row.
    /// </summary>
    [Benchmark]
    public int DapperLoop()
    {
        int result = 0;
        using SqliteTransaction tx = connection.BeginTransaction();
        foreach (PessoaBanco pessoa in pessoas)
            result += connection.Execute(
                "insert into Pessoa (Id, Nome, Email, Idade, Estado) " +
                "values (@Id, @Nome, @Email, @Idade, @Estado)", pessoa, tx);
        // If an Execute throws, Commit is skipped and disposing tx rolls the inserts back.
        tx.Commit();
        return result;
    }
}

/// <summary>
/// Compara o caminho Dapper padrão (<c>Connection.BeginTransaction()</c>)
/// com um caminho explícito (<c>BEGIN DEFERRED/IMMEDIATE/EXCLUSIVE</c>, INSERTs, COMMIT).
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Mobile", "Sweep", "Fase13")]
public class DapperBeginModeMobile : DapperBenchmarkBase
{
    private const string SqlInsert = "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)";

    /// <summary>
    /// Setup names each mode's file after BeginMode, so every mode gets its own file.
    /// </summary>
    [Params("DEFERRED", "IMMEDIATE", "EXCLUSIVE")]
    public string BeginMode { get; set; } = "DEFERRED";

    [Params(200)]
    public int Lenght { get; set; }

    private SqliteConnection connection = default!;

    private List<PessoaBanco> pessoas = default!;

    protected override bool IsMobile => true;

    [GlobalSetup]
    public void Setup()
    {
        // Sem PRAGMAs (Profile=None) — isola o overhead do modo de BEGIN sem o efeito das
        // pragmas.
        SqliteOptions options = SqliteOptions.Default with
        {
            Profile = SqlitePragmaProfile.None,
            Name = BeginMode
        };

        (_, connection) = CreateConnection($"DBMm_{BeginMode}.db", options, IsMobile, deleteFile: true);
        CreatePessoaTable(connection);
        pessoas = CreatePessoas(Lenght, seed: 1);
    }

    [IterationSetup]
    public void IterationSetup() => TruncatePessoaTable(connection);

    /// <summary>
    /// Caminho Dapper padrão — <c>BeginTransaction()</c> do provider + <c>Execute</c> por linha.
    /// </summary>
    [Benchmark(Baseline = true)]
    public int BeginStandard()
    {
        int result = 0;
        using SqliteTransaction tx = connection.BeginTransaction();
        // Microsoft.Data.Sqlite requires commands to carry the transaction started by
        // BeginTransaction, which is why each Execute passes transaction: tx.
        foreach (PessoaBanco pessoa in pessoas)
            result += connection.Execute(SqlInsert, pessoa, transaction: tx);
        tx.Commit();
        return result;
    }

    [Benchmark]
    public int BeginExplicit()
    {
        // IterationSetup trunca antes de cada rodada, entao o INSERT nao conflita em PK.
        int result = 0;
        // The switch turns the parameter into one of three fixed keywords, so only those words
        // reach the SQL text. Null or unknown values become DEFERRED.
        string mode = BeginMode?.ToUpperInvariant() switch
        {
            "IMMEDIATE" => "IMMEDIATE",
            "EXCLUSIVE" => "EXCLUSIVE",
            _ => "DEFERRED"
        };
        // BEGIN runs as plain SQL, so the provider tracks no transaction object. The inserts below
        // therefore pass none, yet they still join the open transaction.
        connection.Execute("BEGIN " + mode);
        foreach (PessoaBanco pessoa in pessoas)
            result += connection.Execute(SqlInsert, pessoa);
        connection.Execute("COMMIT");
        return result;
    }
}
