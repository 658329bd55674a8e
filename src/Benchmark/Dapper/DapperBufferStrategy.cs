/*
 * Compares three ways to hold the rows for one batched insert: a fresh List, a fresh array, and an
 * array rented once from ArrayPool in setup and refilled on each call. Each benchmark builds
 * Lenght rows with CreatePessoa. InsertBuffer then writes them through one shared
 * MultiValuesInserter inside a transaction and returns its count.
 */
using System.Buffers;
using Dapper;
using Microsoft.Data.Sqlite;
using BenchmarkDotNet.Attributes;
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper.Strategies;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;

#pragma warning disable CS0618 // disabita o aviso de "deprecated"
namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

[BenchmarkCategory("Dapper", "Collections")]
public class DapperBufferStrategy : DapperBenchmarkBase
{
    private const string Database = "DapperBufferStrategy.db";

    [Params(200)]
    public int Lenght {get; set;}

    private global::Solribex.Infraestrutura.Dapper.DataAccess.SqliteDbFactory factory = null!;
    private SqliteConnection connection = null!;
    private PessoaBanco[] rentedPool = null!;
    private MultiValuesInserter inserter = null!;

    [GlobalSetup]
    public void Setup()
    {
        (factory, connection) = CreateConnection(
            Database, global::Solribex.Infraestrutura.Dapper.DataAccess.SqliteOptions.Default, IsMobile);
        CreatePessoaTable(connection);

        // Rent may hand back an array longer than Lenght, so BufferArrayPool wraps only the first
        // Lenght slots in an ArraySegment.
        rentedPool = ArrayPool<PessoaBanco>.Shared.Rent(Lenght);

        inserter = new MultiValuesInserter(199);
    }

    /// <summary>
    /// Runs before every iteration because each benchmark inserts the same Ids 1..Lenght again.
    /// </summary>
    [IterationSetup]
    public void IterationSetup() => TruncatePessoaTable(connection);
    
    [GlobalCleanup]
    public void Cleanup()
    {
        // clearArray drops the row references before the array goes back to the shared pool.
        ArrayPool<PessoaBanco>.Shared.Return(rentedPool, clearArray: true);
        DiscardConnection(factory, connection, Database, IsMobile);
    }

    [Benchmark(Baseline = true)]
    public int BufferList()
    {
        List<PessoaBanco> buffer = new List<PessoaBanco>(Lenght);
        for (int i = 0; i < Lenght; i++)
            buffer.Add(CreatePessoa(i)); // buffer de lista

        return InsertBuffer(buffer);
    }

    [Benchmark]
    public int BufferArray()
    {
        PessoaBanco[] buffer = new PessoaBanco[Lenght];
        for (int i = 0; i < Lenght; i++)
            buffer[i] = CreatePessoa(i); // buffer novo a cada iteracao

        return InsertBuffer(buffer);
    }

    [Benchmark]
    public int BufferArrayPool()
    {
        for (int i = 0; i < Lenght; i++)
            rentedPool[i] = CreatePessoa(i); // buffer ja alugado

        return InsertBuffer(new ArraySegment<PessoaBanco>(rentedPool, 0, Lenght));
    }

    private int InsertBuffer(IReadOnlyList<PessoaBanco> buffer)
    {
        using var transaction = connection.BeginTransaction();
        // Blocks on the async insert, which keeps these benchmarks synchronous. Commit must
        // follow, since disposing an uncommitted transaction discards its rows.
        int total = inserter.Insert(buffer, connection, transaction).GetAwaiter().GetResult();
        transaction.Commit();
        return total;               
    }

    private static PessoaBanco CreatePessoa(int index)
    {
        int number = index + 1;
        return new PessoaBanco
        {
            Id     = number,
            Nome   = $"Pessoa {number}",
            Email  = $"email_{number}@email.com",
            Idade  = number,
            Estado = "SP",
        };
    }
}
