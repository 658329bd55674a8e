using BenchmarkDotNet.Attributes;
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.Dapper.DataAccess;
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper.Strategies;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

// ── DapperPragmaJournalMode ───────────────────────────────────────────────────

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper","Sweep","Fase10")]
public class DapperPragmaJournalMode : DapperBenchmarkBase
{
    /// <summary>
    /// Five positional placeholders match the five listed columns in order. Only the autocommit
    /// helper takes this text; the raw-transaction helper receives no SQL.
    /// </summary>
    private const string SqlInsert = "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (?, ?, ?, ?, ?)";
    /// <summary>
    /// Both fields are assigned only in Setup, so every benchmark method depends on Setup having
    /// run first.
    /// </summary>
    private SqliteDbFactory factory = null!; private SqliteConnection connection = null!;
    private List<Infraestrutura.PessoaBanco> pessoas = null!;
    /// <summary>
    /// Each value serves as the option, as the profile Name and as part of the file name, so "wal"
    /// opens DJM_wal.db and no two cases share a database.
    /// </summary>
    [Params("delete","truncate","persist","wal","memory","off")] public string JournalMode { get; set; } = null!;
    /// <summary>
    /// Number of Pessoa rows generated, and the count each insert method is expected to return.
    /// </summary>
    [Params(200)] public int Lenght { get; set; }

    [GlobalSetup] public void Setup()
    {
        var opts = SqliteOptions.Default with { Profile=SqlitePragmaProfile.Default, JournalMode=JournalMode, Name=JournalMode };
        (factory, connection) = CreateConnection("DJM_" + JournalMode + ".db", opts, false);
        // The table and the fixed-seed row list are built once per case, which keeps their cost
        // out of the measured iterations.
        CreatePessoaTable(connection); pessoas=CreatePessoas(Lenght, seed:1);
    }
    /// <summary>
    /// Clears the table before every iteration so each one inserts Lenght rows into an empty table.
    /// The tests call it between two insert methods for the same reason.
    /// </summary>
    [IterationSetup] public void IterationSetup() => TruncatePessoaTable(connection);
    /// <summary>
    /// The file name must be built exactly as in Setup so cleanup targets the database that Setup
    /// opened.
    /// </summary>
    [GlobalCleanup] public void Cleanup() => DiscardConnection(factory, connection, "DJM_" + JournalMode + ".db", false);

    /// <summary>
    /// As the baseline, BenchmarkDotNet reports InsertAutocommit as a ratio against this method
    /// within the same JournalMode case.
    /// </summary>
    [Benchmark(Baseline=true)] public int InsertRawOne()
        => InsertRawTransaction(connection, pessoas);
    [Benchmark] public int InsertAutocommit()
        => InsertAutocommit(connection, pessoas, SqlInsert);
}

// ── DapperPragmaMmapSize ──────────────────────────────────────────────────────

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper","Sweep","Fase10")]
public class DapperPragmaMmapSize : DapperBenchmarkBase
{
    private SqliteDbFactory factory = null!; private SqliteConnection connection = null!;
    private List<Infraestrutura.PessoaBanco> pessoas = null!;
    /// <summary>
    /// Sizes are given in bytes. For example, 4L*1024*1024 is 4,194,304, and 0 is a case of its
    /// own.
    /// </summary>
    [Params(0L, 4L*1024*1024, 16L*1024*1024, 64L*1024*1024, 256L*1024*1024, 512L*1024*1024)]
    public long MmapSize { get; set; }
    [Params(200)] public int Lenght { get; set; }

    [GlobalSetup] public void Setup()
    {
        // Example: 16L*1024*1024 = 16,777,216, divided by 1,048,576 gives 16, so the label is
        // "mmap_16MB", while 0 gives "mmap_off". The file name keeps the raw byte count, as in
        // DMM_16777216.db.
        string label = MmapSize==0 ? "mmap_off" : $"mmap_{MmapSize/1048576}MB";
        var opts = SqliteOptions.Default with { Profile=SqlitePragmaProfile.Default, MmapSize=MmapSize, Name=label };
        (factory, connection) = CreateConnection($"DMM_{MmapSize}.db", opts, false);
        CreatePessoaTable(connection); pessoas=CreatePessoas(Lenght, seed:1);
    }
    [IterationSetup] public void IterationSetup() => TruncatePessoaTable(connection);
    [GlobalCleanup] public void Cleanup() => DiscardConnection(factory, connection, $"DMM_{MmapSize}.db", false);

    [Benchmark] public int InsertRawOne()
        => InsertRawTransaction(connection, pessoas);
    /// <summary>
    /// Passes pessoas.Count as the expected row count. The test sees 5 here after InsertRawOne has
    /// inserted 5 in the same iteration.
    /// </summary>
    [Benchmark] public int ReadAll()
        => ReadAllPessoas(connection, pessoas.Count);
}

// ── DapperPragmaPageSize ──────────────────────────────────────────────────────

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper","Sweep","Fase10")]
public class DapperPragmaPageSize : DapperBenchmarkBase
{
    private SqliteDbFactory factory = null!; private SqliteConnection connection = null!;
    private List<Infraestrutura.PessoaBanco> pessoas = null!;
    /// <summary>
    /// Powers of two from 512 to 65536. The test reads page_size back from the file to confirm that
    /// the requested value took effect.
    /// </summary>
    [Params(512,1024,2048,4096,8192,16384,32768,65536)] public int PageSize { get; set; }
    /// <summary>
    /// Two lengths multiply the eight page sizes into sixteen cases.
    /// </summary>
    [Params(200,2_000)] public int Lenght { get; set; }

    [GlobalSetup] public void Setup()
    {
        var opts = SqliteOptions.Default with { Profile=SqlitePragmaProfile.Default, PageSize=PageSize, Name=$"ps_{PageSize}" };
        (factory, connection) = CreateConnection($"DPS_{PageSize}.db", opts, false);
        CreatePessoaTable(connection); pessoas=CreatePessoas(Lenght, seed:1);
    }
    [IterationSetup] public void IterationSetup() => TruncatePessoaTable(connection);
    [GlobalCleanup] public void Cleanup() => DiscardConnection(factory, connection, $"DPS_{PageSize}.db", false);

    [Benchmark] public int InsertRawOne()
        => InsertRawTransaction(connection, pessoas);
}

// ── DapperPragmaCacheSize ─────────────────────────────────────────────────────

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper","Sweep","Fase10")]
public class DapperPragmaCacheSize : DapperBenchmarkBase
{
    private SqliteDbFactory factory = null!; private SqliteConnection connection = null!;
    private List<Infraestrutura.PessoaBanco> pessoas = null!;
    /// <summary>
    /// Example label: Math.Abs(-128_000)/1000 = 128 gives "cache_128MB". The file name keeps the
    /// sign, as in DCS_-128000.db.
    /// </summary>
    [Params(-16_000,-32_000,-64_000,-128_000,-256_000)] public int CacheSize { get; set; }
    [Params(200)] public int Lenght { get; set; }

    [GlobalSetup] public void Setup()
    {
        var opts = SqliteOptions.Default with { Profile=SqlitePragmaProfile.Default, CacheSize=CacheSize, Name=$"cache_{Math.Abs(CacheSize)/1000}MB" };
        (factory, connection) = CreateConnection($"DCS_{CacheSize}.db", opts, false);
        CreatePessoaTable(connection); pessoas=CreatePessoas(Lenght, seed:1);
    }
    [IterationSetup] public void IterationSetup() => TruncatePessoaTable(connection);
    [GlobalCleanup] public void Cleanup() => DiscardConnection(factory, connection, $"DCS_{CacheSize}.db", false);

    [Benchmark] public int InsertRawOne()
        => InsertRawTransaction(connection, pessoas);
}

// ── DapperPragmaLockingMode ───────────────────────────────────────────────────

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper","Sweep","Fase10")]
public class DapperPragmaLockingMode : DapperBenchmarkBase
{
    private const string SqlInsert = "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (?, ?, ?, ?, ?)";
    private SqliteDbFactory factory = null!; private SqliteConnection connection = null!;
    private List<Infraestrutura.PessoaBanco> pessoas = null!;
    /// <summary>
    /// The two values each get their own file, DLM_normal.db or DLM_exclusive.db.
    /// </summary>
    [Params("normal","exclusive")] public string LockingMode { get; set; } = null!;
    [Params(200)] public int Lenght { get; set; }

    [GlobalSetup] public void Setup()
    {
        var opts = SqliteOptions.Default with { Profile=SqlitePragmaProfile.Default, LockingMode=LockingMode, Name=LockingMode };
        (factory, connection) = CreateConnection("DLM_" + LockingMode + ".db", opts, false);
        CreatePessoaTable(connection); pessoas=CreatePessoas(Lenght, seed:1);
    }
    [IterationSetup] public void IterationSetup() => TruncatePessoaTable(connection);
    [GlobalCleanup] public void Cleanup() => DiscardConnection(factory, connection, "DLM_" + LockingMode + ".db", false);

    [Benchmark] public int InsertRawOne()
        => InsertRawTransaction(connection, pessoas);
    /// <summary>
    /// This is the same autocommit helper that DapperPragmaJournalMode uses, so the two locking
    /// modes can be compared on per-row inserts as well as on the single-transaction insert.
    /// </summary>
    [Benchmark] public int InsertAutocommit()
        => InsertAutocommit(connection, pessoas, SqlInsert);
}
