/*
 * Compares Dapper with raw ADO.NET on the Pessoa table: a transactional batch insert, a buffered
 * read mapped to PessoaBanco, a hand-written reader loop as the baseline, and a read after
 * Dapper's query cache is purged. Setup opens the connection, creates the table, seeds the fixed
 * base and prepares the records to insert. IterationSetup removes every row above id 1000, so each
 * iteration starts from the same base.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Microsoft.Data.Sqlite;
using BenchmarkDotNet.Attributes;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

[BenchmarkCategory("Dapper", "Aot")]
public class DapperAot : DapperBenchmarkBase
{
    private const string Database = "DapperAot.db";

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
        CreatePessoaTable(connection);
        // base fixa de 1000 linhas (ids reservados 1..1000) para a leitura nao depender
        // do seeding incremental do benchmark
        Seed(connection, 1000, 1);
        // Built once and reused every iteration; starting at 1001 keeps them clear of the seeded
        // ids, so with Lenght 200 ids 1001 to 1200 are free again after each delete.
        pessoas = CreatePessoas(Lenght, 1001);
    }

    [IterationSetup]
    public void IterationSetup() =>
        connection.Execute("delete from Pessoa where Id > 1000");

    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(factory, connection, Database, IsMobile);

    [Benchmark]
    public int InsertDapper()
    {
        var total = 0;
        // All inserts share one transaction; each Execute returns 1 affected row, so total is 200
        // for Lenght 200.
        using var transaction = connection.BeginTransaction();
        foreach (var pessoa in pessoas)
        {
            total += connection.Execute(SqlInsert, pessoa, transaction);
        }

        transaction.Commit();
        return total;
    }

    [Benchmark]
    public int ReadDapper() =>
        connection.Query<PessoaBanco>(SqlSelect, buffered: true).Count();

    [Benchmark(Baseline = true)]
    public int ReadManual()
    {
        int c = 0;
        // Referência mínima: cursor ADO.NET puro, sem qualquer matéria Dapper
        using var cmd = connection.CreateCommand();
        cmd.CommandText = SqlSelect;
        using var reader = cmd.ExecuteReader();
        while (reader.Read())
        {
            // Values are read and discarded; the getters are positional and depend on the column
            // order in SqlSelect.
            _ = reader.GetInt32(0);
            _ = reader.GetString(1);
            _ = reader.GetString(2);
            _ = reader.GetInt32(3);
            _ = reader.GetString(4);
            c++;
        }
        return c;
    }

    [Benchmark]
    public int ReadWithCachePurged()
    {
        // Clearing Dapper's query cache on each call makes this read pay the setup cost that
        // ReadDapper reuses from earlier calls.
        SqlMapper.PurgeQueryCache();
        return connection.Query<PessoaBanco>(SqlSelect).Count();
    }
}
