/*
 * Holds five benchmark classes, each measuring one cost on its own: per-item JSON serialization,
 * temporary byte buffers by size, counter increments under a lock or Interlocked, SQLite table
 * variants for insert and lookup, and chunked versus single-pass inserts. The database classes
 * open their connection, create the Pessoa table and build the person list once in GlobalSetup.
 * They then empty the table in IterationSetup, so each measured insert starts from the same state.
 */
using BenchmarkDotNet.Attributes;
using Dapper;
using Microsoft.Data.Sqlite;
using System.Buffers;
using System.Text.Json;
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper.Strategies;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

/// <summary>
/// Sweeps de alocação, sincronização, schema e gravação em lotes.
///
///   DapperSerializationPooling   JSON em array novo por item contra
///                                ArrayBufferWriter reaproveitado
///   DapperStackAllocCrossover    new byte[], stackalloc, ArrayPool e
///                                AllocateUninitializedArray por tamanho
///   DapperDotNetFeatures         lock em objeto contra Interlocked.Increment
///   DapperSchemaOptimization     tabela padrão, WITHOUT ROWID e STRICT
///                                em inserção e leitura por Id
///   DapperDoubleBuffering        inserção sequencial contra lotes de 100
///                                dentro de uma única transação
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase12")]
public class DapperSerializationPooling : DapperBenchmarkBase
{
    private List<PessoaBanco> pessoas = null!;

    [Params(200)]
    public int Lenght {get;set;}

    [GlobalSetup]
    public void Setup()
        => pessoas = CreatePessoas(Lenght, 1);


    [Benchmark(Baseline = true)]
    public int JsonNewArray()
    {
        int total = 0;
        foreach(var p in pessoas)
        {
            // Each call returns a newly allocated array sized to that item's JSON, so 200 people
            // produce 200 arrays.
            var bytes = JsonSerializer.SerializeToUtf8Bytes(p);
            total += bytes.Length;
        }
        return total;
    }

    [Benchmark]
    public int JsonArrayPool()
    {
        int total = 0;
        // One buffer, starting at 4096 bytes and growing if an item needs more, is shared by every
        // item in the loop.
        var buffer = new ArrayBufferWriter<byte>(4096);
        foreach(var p in pessoas)
        {
            // The writer is disposed at the end of each loop pass, and a new one is created for
            // the next item on the same rewound buffer.
            using var writer = new Utf8JsonWriter(buffer);
            JsonSerializer.Serialize(writer, p);
            total += (int)writer.BytesCommitted;
            // Rewinding the written count makes the next item write from the start of the buffer
            // instead of after the previous JSON.
            buffer.ResetWrittenCount();
        }
        return total;
    }
}

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase12")]
public class DapperStackAllocCrossover
{
    [Params(256, 4096)]
    public int Size {get;set;}

    [Benchmark(Baseline = true)]
    public int NewArray()
    {
        var buffer = new byte[Size];
        return buffer.Length;
    }

    [Benchmark]
    public int StackAlloc()
    {
        // For the Size values 256 and 4096, Math.Min returns Size itself, and the cap keeps stack
        // use at 4096 bytes at most.
        Span<byte> buffer = stackalloc byte[Math.Min(Size, 4096)];
        return buffer.Length;
    }

    [Benchmark]
    public int ArrayPool()
    {
        // Rent returns an array at least Size long and possibly longer, so the returned length can
        // exceed Size.
        var buffer = ArrayPool<byte>.Shared.Rent(Size);
        int length = buffer.Length;
        ArrayPool<byte>.Shared.Return(buffer);
        return length;
    }

    [Benchmark]
    public int AllocateUninitialized()
    {
        // Unlike new byte[Size], the contents need not be zeroed, and only the length is read.
        var buffer = GC.AllocateUninitializedArray<byte>(Size);
        return buffer.Length;
    }
}

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase17")]
public class DapperDotNetFeatures
{
    private readonly object _syncObj = new object();
    private int counter;

    [Params(1000000)]
    public int Lenght {get;set;}

    /// <summary>
    /// Resets the shared counter before each iteration so both benchmarks count up from zero.
    /// </summary>
    [IterationSetup]
    public void Setup() => counter = 0;

    [Benchmark(Baseline = true)]
    public int LockObject()
    {
        for(int i = 0; i < Lenght; i++)
        {
            // Every increment takes and releases the monitor, one million times per call, even
            // with a single thread.
            lock(_syncObj)
            {
                counter++;
            }
        }
        return counter;
    }

    [Benchmark]
    public int Interlocked()
    {
        for(int i = 0; i < Lenght; i++)
            global::System.Threading.Interlocked.Increment(ref counter);
        return counter;
    }
}

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase18")]
public class DapperSchemaOptimization : DapperBenchmarkBase
{
    private SqliteConnection connection = null!;
    private List<PessoaBanco> pessoas = null!;

    [Params(2000)]
    public int Lenght {get;set;}

    [Params("default", "without_rowid", "strict")]
    public string Schema {get;set;} = "default";

    [GlobalSetup]
    public void Setup()
    {
        (_, connection) = CreateConnection("DSO_" + Schema + ".db", SqliteOptions.Default with
        {
            Profile = SqlitePragmaProfile.Realistic, Name = Schema,
        });
        // Schema picks the DDL. For "without_rowid", rows live in a B-tree keyed by the declared
        // primary key, so that key is required. For "strict", SQLite enforces the declared column
        // types. Any other value uses the shared default statement. The database file is named per
        // schema, e.g. DSO_strict.db.
        connection.Execute(Schema switch
        {
            "without_rowid" => "create table if not exists Pessoa (Id int primary key, Nome text, Email text, Idade int, Estado text) without rowid",
            "strict"        => "create table if not exists Pessoa (Id integer primary key, Nome text, Email text, Idade integer, Estado text) strict",
            _               => SqlCreatePessoaTable,
        });
        pessoas = CreatePessoas(Lenght,1);
    }

    /// <summary>
    /// Empties the table before each InsertRaw iteration so the same Ids can be inserted again.
    /// </summary>
    [IterationSetup]
    public void IterationSetup()
        => TruncatePessoaTable(connection);

    /// <summary>
    /// Empties the table and inserts every person again before each ReadById iteration, so the
    /// lookup finds its row.
    /// </summary>
    [IterationSetup(Target = nameof(ReadById))]
    public void SeedForRead()
    {
        IterationSetup();
        InsertRawTransaction(connection, pessoas);
    }

    [Benchmark]
    public int InsertRaw()
        => InsertRawTransaction(connection, pessoas);

    [Benchmark]
    public int ReadById()
    {
        // Uses the middle person as the key, index 1000 of 2000.
        int id = pessoas[pessoas.Count / 2].Id;
        // SeedForRead fills the table before each iteration, so this query finds one row.
        return connection.Query<PessoaBanco>("SELECT * FROM Pessoa WHERE Id = @Id", new { Id = id }).AsList().Count;
    }
}

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase15")]
public class DapperDoubleBuffering : DapperBenchmarkBase
{
    private SqliteConnection connection = null!;
    private List<PessoaBanco> pessoas = null!;

    [Params(2000)]
    public int Lenght {get;set;}

    [GlobalSetup]
    public void Setup()
    {
        (_, connection) = CreateConnection("DDB_sweep.db", SqliteOptions.Default with
        {
            Profile = SqlitePragmaProfile.Realistic, Name = "double_buf",
        });
        CreatePessoaTable(connection);
        pessoas = CreatePessoas(Lenght,1);
    }

    [IterationSetup]
    public void IterationSetup()
        => TruncatePessoaTable(connection);

    [Benchmark(Baseline = true)]
    public int Sequential()
        => InsertRawTransaction(connection, pessoas);

    [Benchmark]
    public int DoubleBuffer()
    {
        // Grava em lotes de tamanho fixo dentro de uma única transação.
        int total = 0;
        // One transaction spans every chunk, so only the splitting differs from Sequential, not
        // the number of commits.
        using var tx = connection.BeginTransaction();

        const int chunk = 100;
        // With 2000 people and chunks of 100, this loop runs 20 times.
        for(int index = 0; index < pessoas.Count; index += chunk)
        {
            // The last slice takes whatever remains: with 2050 people, index 2000 gives
            // Math.Min(100, 50) = 50. GetRange copies that range into a new list.
            var slice = pessoas.GetRange(index, Math.Min(chunk, pessoas.Count - index));
            var inserter = new RawStatementInserter();
            // The task is waited on synchronously, and each inserter receives the open transaction
            // so its rows commit with the rest.
            total += inserter.Insert(slice, connection, tx).GetAwaiter().GetResult();
        }

        // Commits once after all chunks; if an insert throws first, tx is disposed without a
        // commit.
        tx.Commit();
        return total;
    }
}
