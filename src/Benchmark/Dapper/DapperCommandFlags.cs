/*
 * Measures how Dapper CommandFlags change the cost of reading and writing the Pessoa table. Setup
 * seeds Lenght rows for the queries to read and prepares a second set of rows for the insert
 * benchmarks. IterationSetup deletes everything above the seeded Ids, so the queries always see
 * the same rows and the inserts never collide. Sync and async queries count rows under buffered,
 * unbuffered, no-cache and pipelined flags, and the two insert benchmarks differ only in NoCache.
 */
using Dapper;
using Microsoft.Data.Sqlite;
using BenchmarkDotNet.Attributes;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;

#pragma warning disable CS0618 // disabita o aviso de "deprecated"
namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Flags")]
public class DapperCommandFlags : DapperBenchmarkBase
{
    private const string Database = "DapperFlags.db";
    private const string SqlSelect = "select Id, Nome, Email, Idade, Estado from Pessoa";
    private const string SqlInsert = "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)";

    [Params(500)]
    public int Lenght { get; set; }

    private global::Solribex.Infraestrutura.Dapper.DataAccess.SqliteDbFactory factory = null!;
    private SqliteConnection connection = null!;

    private List<PessoaBanco> pessoas = null!;

    [GlobalSetup]
    public void Setup()
    {
        (factory, connection) = CreateConnection(
            Database, global::Solribex.Infraestrutura.Dapper.DataAccess.SqliteOptions.Default, false);
        CreatePessoaTable(connection);

        // Linhas 1..Lenght, para o SELECT ter corpo
        // Ids Lenght+1..2*Lenght, para o INSERT nao colidir
        Seed(connection, Lenght, 1);

        pessoas = CreatePessoas(Lenght, Lenght + 1);
    }

    /// <summary>
    /// With Lenght 500, rows 1..500 stay, and any of 501..1000 left by an insert benchmark are
    /// removed.
    /// </summary>
    [IterationSetup]
    public void IterationSetup() => 
        connection.Execute("delete from Pessoa where Id > @Max", new { Max = Lenght });

    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(factory, connection, Database, false);

    [Benchmark(Baseline = true)]
    public int QueryBuffered() =>
        connection.Query<PessoaBanco>(new CommandDefinition(SqlSelect, flags: CommandFlags.Buffered)).Count();

    [Benchmark]
    public int QueryUnbuffered() =>
        connection.Query<PessoaBanco>(new CommandDefinition(SqlSelect, flags: CommandFlags.None)).Count();

    [Benchmark]
    public int QueryNoCache() =>
        connection.Query<PessoaBanco>(new CommandDefinition(SqlSelect, flags: CommandFlags.NoCache | CommandFlags.Buffered)).Count();

    [Benchmark]
    public int QueryPipelined() =>
        connection.Query<PessoaBanco>(new CommandDefinition(SqlSelect, flags: CommandFlags.Buffered | CommandFlags.Pipelined)).Count();

    [Benchmark]
    public async Task<int> QueryBufferedAsync()
    {
        var command = new CommandDefinition(SqlSelect, flags: CommandFlags.Buffered);
        return (await connection.QueryAsync<PessoaBanco>(command).NoSync()).Count();
    }

    [Benchmark]
    public async Task<int> QueryUnbufferedAsync()
    {
        int total = 0;
        // Rows stream one by one as an async sequence and only a counter is kept, so no list is
        // built.
        await foreach (PessoaBanco row in connection.QueryUnbufferedAsync<PessoaBanco>(
                           SqlSelect).ConfigureAwait(false))
        {
            total++;
        }
        
        return total;
    }

    // INSERT com e sem cache
    [Benchmark]
    public int InsertWithCache()
    {
        int total = 0;
        using var transaction = connection.BeginTransaction();

        foreach (PessoaBanco pessoa in pessoas)
        {
            // Runs one Execute per row inside a single transaction. With Lenght 500, the sum of
            // affected rows is 500 when every insert succeeds.
            var command = new CommandDefinition(SqlInsert, pessoa, transaction,
                flags: CommandFlags.Buffered);
            total += connection.Execute(command);
        }

        transaction.Commit();
        return total;
    }

    [Benchmark]
    public int InsertNoCache()
    {
        int total = 0;
        using var transaction = connection.BeginTransaction();

        foreach (PessoaBanco pessoa in pessoas)
        {
            var command = new CommandDefinition(SqlInsert, pessoa, transaction,
                flags: CommandFlags.NoCache | CommandFlags.Buffered);
            total += connection.Execute(command);
        }

        transaction.Commit();
        return total;
    }
}
