/*
 * Compares transaction scopes for inserting the same Lenght records with one Execute call per row:
 * autocommit, a transaction per row, one transaction for all rows, BEGIN IMMEDIATE, savepoints
 * inside one transaction, and an ambient TransactionScope. The one-transaction case is the
 * baseline that other results are reported against. Setup and cleanup use the same Database file,
 * and TruncatePessoaTable runs before every iteration. Each method returns the summed affected-row
 * counts.
 */
using System.Data;
using System.Transactions;
using BenchmarkDotNet.Attributes;
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

/// <summary>
/// Transaction-scope strategies for Dapper inserts.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Transaction")]
public class DapperTransaction : DapperBenchmarkBase
{
    private const string Database = "DapperTransaction.db";
    private const string Sql = "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)";

    private SqliteDbFactory factory = null!;
    private SqliteConnection connection = null!;
    private List<PessoaBanco> pessoas = null!;

    [Params(2000)]
    public int Lenght { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        (factory, connection) = CreateConnection(Database, SqliteOptions.Default);
        CreatePessoaTable(connection);
        pessoas = CreatePessoas(Lenght, seed: 1);
    }

    [IterationSetup]
    public void IterationSetup() => TruncatePessoaTable(connection);

    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(factory, connection, Database);

    /// <summary>
    /// Autocommit: each insert stamped on disk on its own.
    /// </summary>
    [Benchmark]
    public int NoTransaction()
    {
        var total = 0;
        foreach (PessoaBanco pessoa in pessoas)
        {
            // No transaction is passed, so SQLite commits each statement as its own implicit
            // transaction.
            total += global::Dapper.SqlMapper.Execute(connection, Sql, pessoa);
        }

        return total;
    }

    /// <summary>
    /// One transaction per row.
    /// </summary>
    [Benchmark]
    public int OnePerRow()
    {
        var total = 0;
        foreach (PessoaBanco pessoa in pessoas)
        {
            using SqliteTransaction transaction = connection.BeginTransaction();
            total += global::Dapper.SqlMapper.Execute(connection, Sql, pessoa, transaction);
            transaction.Commit();
        }

        return total;
    }

    [Benchmark(Baseline = true)]
    public int OnePerBatch()
    {
        var total = 0;
        using SqliteTransaction transaction = connection.BeginTransaction();
        foreach (PessoaBanco pessoa in pessoas)
        {
            total += global::Dapper.SqlMapper.Execute(connection, Sql, pessoa, transaction);
        }

        // All rows become durable in this single commit. If an exception leaves the loop first,
        // disposing the uncommitted transaction rolls it back.
        transaction.Commit();
        return total;
    }

    /// <summary>
    /// Same but BEGIN IMMEDIATE instead of deferred.
    /// </summary>
    [Benchmark]
    public int ImmediateBatch()
    {
        var total = 0;
        using SqliteTransaction transaction = connection.BeginTransaction(System.Data.IsolationLevel.Unspecified, false);
        foreach (PessoaBanco pessoa in pessoas)
        {
            total += global::Dapper.SqlMapper.Execute(connection, Sql, pessoa, transaction);
        }

        transaction.Commit();
        return total;
    }

    /// <summary>
    /// Nested savepoints per batch of 100 inside one transaction.
    /// </summary>
    [Benchmark]
    public int Savepoints()
    {
        var total = 0;
        using SqliteTransaction transaction = connection.BeginTransaction();
        for (var i = 0; i < pessoas.Count; i++)
        {
            // Savepoint names come from i / 100: rows 0–99 run under sp0, rows 100–199 under sp1,
            // and so on.
            if (i % 100 == 0)
            {
                global::Dapper.SqlMapper.Execute(connection, $"savepoint sp{i / 100}", null, transaction);
            }

            total += global::Dapper.SqlMapper.Execute(connection, Sql, pessoas[i], transaction);

            // The savepoint is released after its hundredth row or at the last row, so a final
            // partial group, such as rows 200–249 of 250, still has sp2 released. Results of
            // savepoint statements are not added to total.
            if (i % 100 == 99 || i == pessoas.Count - 1)
            {
                global::Dapper.SqlMapper.Execute(connection, $"release sp{i / 100}", null, transaction);
            }
        }

        transaction.Commit();
        return total;
    }

    /// <summary>
    /// Ambient transaction scope enlisting a fresh connection.
    /// </summary>
    [Benchmark]
    public int AmbientTransactionScope()
    {
        var total = 0;
        using var scope = new TransactionScope(TransactionScopeAsyncFlowOption.Enabled);
        // A separate connection is built from the shared connection's string and opened inside the
        // scope. It is disposed before Complete is called.
        using (var scoped = new SqliteConnection(connection.ConnectionString))
        {
            scoped.Open();
            foreach (PessoaBanco pessoa in pessoas)
            {
                total += global::Dapper.SqlMapper.Execute(scoped, Sql, pessoa);
            }
        }

        // Without Complete, disposing the scope at method exit would roll back the ambient
        // transaction.
        scope.Complete();
        return total;
    }
}
