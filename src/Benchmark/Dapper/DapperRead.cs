/*
 * Benchmarks ways of reading through Dapper over one SQLite connection that global setup opens and
 * every benchmark method reuses. Setup builds and seeds the Pessoa table and stores one random 1
 * MiB blob in a File table, and cleanup hands the factory, connection and file name back to the
 * base class. The lookup benchmarks compare QueryFirstOrDefault, QuerySingleOrDefault and Query
 * plus FirstOrDefault. Two more compare one QueryMultiple round trip against two separate
 * commands, and the rest scan the whole table or read the blob in chunks.
 */
using System.Data;
using Dapper;
using BenchmarkDotNet.Attributes;
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.Dapper.DataAccess;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Read")]
public class DapperRead : DapperBenchmarkBase
{
    private const string Database = nameof(DapperRead) + ".db";
    private const int SeededRows = 10000;
    /// <summary>
    /// Each lookup benchmark runs this many queries, one for each id from 1 to 200.
    /// </summary>
    private const int Queries = 200;

    private SqliteDbFactory factory = null!;
    private SqliteConnection connection = null!;

    [GlobalSetup]
    public void Setup()
    {
        (factory, connection) = CreateConnection(Database);
        CreatePessoaTable(connection);
        Seed(connection, SeededRows, seed: 1);

        connection.Execute("create table if not exists File (Id int primary key, Content blob)");
        var content = new byte[1024 * 1024];
        // A fixed Random seed gives the same 1,048,576 bytes of content on every run.
        new Random(42).NextBytes(content);
        connection.Execute("insert into File (Id, Content) values (1, @Content)", new { Content = content });
    }

    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(factory, connection, Database);

    [Benchmark(Baseline = true)]
    public int FetchQueryFirstOrDefault()
    {
        var found = 0;
        for (var id = 1; id <= Queries; id++)
        {
            var pessoa = connection.QueryFirstOrDefault<PessoaBanco>(
                "select Id, Nome, Email, Idade, Estado from Pessoa where Id = @Id",
                new { Id = id });

            // found counts only ids that returned a row, so it reaches 200 only if every id from 1
            // to 200 exists.
            if (pessoa is not null) found++;
        }

        return found;
    }

    [Benchmark]
    public int FetchQuerySingleOrDefault()
    {
        var found = 0;
        for (var id = 1; id <= Queries; id++)
        {
            // Unlike the baseline, this throws if the query yields more than one row.
            var pessoa = connection.QuerySingleOrDefault<PessoaBanco>(
                "select Id, Nome, Email, Idade, Estado from Pessoa where Id = @Id",
                new { Id = id });

            if (pessoa is not null) found++;
        }

        return found;
    }

    [Benchmark]
    public int FetchQueryFirstViaList()
    {
        var found = 0;
        for (var id = 1; id <= Queries; id++)
        {
            // Query buffers the rows into a list by default before FirstOrDefault takes the first.
            var pessoa = connection.Query<PessoaBanco>(
                    "select Id, Nome, Email, Idade, Estado from Pessoa where Id = @Id",
                    new { Id = id })
                .FirstOrDefault();

            if (pessoa is not null) found++;
        }

        return found;
    }

    [Benchmark]
    public long QueryMultipleOneRoundtrip()
    {
        long count = 0;
        for (var id = 1; id <= Queries; id++)
        {
            using var grid = connection.QueryMultiple(
                "select count(*) from Pessoa; " +
                "select Id, Nome, Email, Idade, Estado from Pessoa where Id = @Id",
                new { Id = id });

            // Results must be read in statement order: ReadSingle takes the one count row, then
            // Read buffers the matching Pessoa rows.
            count += grid.ReadSingle<long>();
            count += grid.Read<PessoaBanco>(true).Count();
        }

        return count;
    }

    [Benchmark]
    public long SeparateQueries()
    {
        long count = 0;
        for (var id = 1; id <= Queries; id++)
        {
            // Runs the same two statements as QueryMultipleOneRoundtrip, but as two commands, so
            // both return the same total.
            count += connection.ExecuteScalar<long>("select count(*) from Pessoa");
            count += connection.Query<PessoaBanco>(
                    "select Id, Nome, Email, Idade, Estado from Pessoa where Id = @Id",
                    new { Id = id })
                .Count();
        }
        return count;
    }

    [Benchmark]
    public int ScanSelectStar() => connection.Query<PessoaBanco>("select * from Pessoa").Count();

    [Benchmark]
    public int ScanSelectColumns() => connection.Query<PessoaBanco>("select Id, Nome, Email, Idade, Estado from Pessoa").Count();

    [Benchmark]
    public int Read10kBuffered() => connection.Query<PessoaBanco>("select Id, Nome, Email, Idade, Estado from Pessoa", buffered: true).Count();

    /// <summary>
    /// With buffered false, rows stream into Count without building a list.
    /// </summary>
    [Benchmark]
    public int Read10kUnbuffered() => connection.Query<PessoaBanco>("select Id, Nome, Email, Idade, Estado from Pessoa", buffered: false).Count();

    [Benchmark]
    public long BlobDefault() => ReadBlob(CommandBehavior.Default);

    [Benchmark]
    public long BlobSequentialAccess() => ReadBlob(CommandBehavior.SequentialAccess);

    private long ReadBlob(CommandBehavior behavior)
    {
        long total = 0;
        // 80 KiB chunk, so each GetBytes call copies at most 81,920 bytes.
        var buffer = new byte[80 * 1024];

        using var command = connection.CreateCommand();
        command.CommandText = "select Id, Content from File where Id = 1";
        using var reader = command.ExecuteReader(behavior);
        while (reader.Read())
        {
            long offset = 0;
            long read;
            // Reads column 1 (Content) from the running offset until GetBytes returns 0. For the 1
            // MiB blob that gives 12 full chunks of 81,920, then one of 65,536, so total ends at
            // 1,048,576.
            while ((read = reader.GetBytes(1, offset, buffer, 0, buffer.Length)) > 0)
            {
                offset += read;
                total += read;
            }
        }

        return total;
    }
}
