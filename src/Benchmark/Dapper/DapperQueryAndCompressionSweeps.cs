/*
 * Benchmarks query and payload work: grouping Pessoa rows in C# against SQL and a window-function
 * CTE, index builds and large sorts with and without SQLite's helper-thread setting, and Deflate
 * against Brotli on a serialized PessoaBanco. The SQLite classes seed a table once per parameter
 * set in GlobalSetup and only read it afterwards. The exception is CreateIndex, which drops and
 * rebuilds its own index. The compression class uses no database.
 */
using BenchmarkDotNet.Attributes;
using Dapper;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase24")]
public class DapperCteGroupBySweep : DapperBenchmarkBase
{
    [Params(10000)]
    public int Lenght { get; set; }

    private Microsoft.Data.Sqlite.SqliteConnection? connection;

    [GlobalSetup]
    public void Setup()
    {
        (_, connection) = CreateConnection("DCG_sweep.db", SqliteOptions.Default with { Profile = SqlitePragmaProfile.Benchmark, Name = "cte_groupby" }, createPessoaTable: false);
        CreatePessoaTable(connection);
        Seed(connection, Lenght);
    }

    [Benchmark(Baseline = true)]
    public int GroupByCSharp()
    {
        var pessoas = connection!.Query<PessoaBanco>("SELECT * FROM Pessoa").AsList();
        var grouped = pessoas.GroupBy(x => x.Estado);
        // Summing the group sizes gives back the row count, 10000 here, whatever the number of
        // states.
        return grouped.Sum(g => g.Count());
    }

    [Benchmark]
    public int GroupBySql()
    {
        var result = connection!.Query("SELECT Estado, COUNT(*) as Cnt FROM Pessoa GROUP BY Estado").AsList();
        // SQLite returns COUNT(*) as a 64-bit integer, boxed as long in the dynamic row. It must
        // be unboxed to long before narrowing to int, since casting the boxed value straight to
        // int throws.
        return result.Sum(r => (int)(long)r.Cnt);
    }

    [Benchmark]
    public int CteWindow()
    {
        // ROW_NUMBER restarts at 1 in each Estado partition, so keeping rn = 1 leaves one row per
        // state, and the count equals the number of distinct Estado values.
        return connection!.ExecuteScalar<int>("WITH ranked AS (SELECT *, ROW_NUMBER() OVER (PARTITION BY Estado ORDER BY Id) as rn FROM Pessoa) SELECT COUNT(*) FROM ranked WHERE rn = 1");
    }
}

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase24")]
public class DapperThreadedSort : DapperBenchmarkBase
{
    [Params(0, 4)]
    public int ThreadCount { get; set; }

    [Params(100000)]
    public int Lenght { get; set; }

    private Microsoft.Data.Sqlite.SqliteConnection? connection;

    [GlobalSetup]
    public void Setup()
    {
        (_, connection) = CreateConnection($"DTS_{ThreadCount}.db", SqliteOptions.Default with { Profile = SqlitePragmaProfile.Benchmark, Name = "threads" }, createPessoaTable: false);
        CreatePessoaTable(connection);
        Seed(connection, Lenght);
        // A ThreadCount of 0 leaves the connection's threads setting untouched, while a positive
        // value lets SQLite use up to that many helper threads for sorting.
        if (ThreadCount > 0) connection.Execute($"PRAGMA threads={ThreadCount}");
    }

    [Benchmark]
    public int CreateIndex()
    {
        // Dropping first makes every invocation build the index from scratch. The name carries
        // ThreadCount, so each parameter set handles only its own index.
        try { connection!.Execute($"DROP INDEX IF EXISTS idx_nome_{ThreadCount}"); } catch { }
        return connection!.Execute($"CREATE INDEX idx_nome_{ThreadCount} ON Pessoa(Nome)");
    }

    [Benchmark]
    public int OrderByLarge()
        => connection!.Query<PessoaBanco>("SELECT * FROM Pessoa ORDER BY Nome DESC").AsList().Count;
}

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase28")]
public class DapperCompressionBenchmark
{
    [Params(4096, 65536)]
    public int Size { get; set; }

    private byte[]? jsonData;

    [GlobalSetup]
    public void Setup()
    {
        // Nome and Email are each Size/10 characters, so 4096 gives 409 of each and 65536 gives
        // 6553. The JSON is therefore about a fifth of Size plus field overhead.
        jsonData = System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(new PessoaBanco
        {
            Id = 42, Nome = new string('A', Size / 10), Email = new string('B', Size / 10),
            Idade = 30, Estado = "SP"
        });
    }

    [Benchmark(Baseline = true)]
    public int NoCompression() => jsonData!.Length;

    [Benchmark]
    public int DeflateCompress()
    {
        using var output = new MemoryStream();
        using var deflate = new System.IO.Compression.DeflateStream(output, System.IO.Compression.CompressionLevel.Optimal);
        deflate.Write(jsonData!, 0, jsonData!.Length);
        // Flush pushes what has been compressed so far into output, so its Length can be read
        // while both streams are still open.
        deflate.Flush();
        return (int)output.Length;
    }

    [Benchmark]
    public int BrotliCompress()
    {
        using var output = new MemoryStream();
        using var brotli = new System.IO.Compression.BrotliStream(output, System.IO.Compression.CompressionLevel.Optimal);
        brotli.Write(jsonData!, 0, jsonData!.Length);
        brotli.Flush();
        return (int)output.Length;
    }
}
