using System.Collections.Generic;
using System.Linq;
using Dapper;
using Microsoft.Data.Sqlite;
using BenchmarkDotNet.Attributes;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

/// <summary>
/// Benchmark com Dapper.AOT (atributo [DapperAot(true)] na classe, resolvido pelo
/// source generator em tempo de build).
/// </summary>
[global::Dapper.DapperAot(true)]
[BenchmarkCategory("Dapper", "Aot")]
public class DapperAotSourceGen : DapperBenchmarkBase
{
    /// <summary>
    /// A separate database file keeps this class apart from the other Dapper benchmarks.
    /// </summary>
    private const string Database = "DapperAotSourceGen.db";

    private const string SqlInsert =
        "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)";
    private const string SqlSelect =
        "select Id, Nome, Email, Idade, Estado from Pessoa";

    private SqliteDbFactory factory = default!;
    private SqliteConnection connection = default!;
    private List<PessoaBanco> pessoas = default!;

    [Params(200)]
    public int Lenght { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        (factory, connection) = CreateConnection(Database, SqliteOptions.Default, IsMobile);
        // Rows 1..1000 stay fixed so every read scans the same row count.
        CreatePessoaTable(connection);
        // base fixa de 1000 linhas (ids reservados 1..1000) para a leitura nao depender
        // do seeding incremental do benchmark
        Seed(connection, 1000, 1);
        // Benchmark rows start at id 1001, so they never collide with the seeded base.
        pessoas = CreatePessoas(Lenght, 1001);
    }

    [IterationSetup]
    public void IterationSetup() =>
        connection.Execute("delete from Pessoa where Id > 1000");

    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(factory, connection, Database, IsMobile);

    /// <summary>
    /// Insert em lote com Dapper AOT interceptado em Execute.
    /// </summary>
    [Benchmark(Baseline = true)]
    public int InsertDapperAot()
    {
        var total = 0;
        // One transaction for the whole batch. Without it each insert would commit on its own.
        using var transaction = connection.BeginTransaction();
        foreach (var pessoa in pessoas)
        {
            // Execute returns the affected row count, so total ends at Lenght when every insert
            // succeeds.
            total += connection.Execute(SqlInsert, pessoa, transaction);
        }

        transaction.Commit();
        return total;
    }

    /// <summary>
    /// Leitura full-scan com Dapper AOT interceptado em Query.
    /// </summary>
    [Benchmark]
    public int ReadDapperAot() =>
        connection.Query<PessoaBanco>(SqlSelect).Count();

}
