using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;
using Solribex.Infraestrutura.APPBenchmark.BenchmarkMobile.Dapper;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace APPBenchmark.Tests.Dapper;

public class DapperPragmaTests
{
    /// <summary>
    /// Derives from the benchmark base only to call its CreateConnection from a static method. Open
    /// discards the returned factory and connection.
    /// </summary>
    private sealed class Probe : DapperBenchmarkBase
    {
        public static void Open(string database, SqliteOptions options) => CreateConnection(database, options);
    }

    [Fact]
    public void DapperPragmaCreatesTheFileWithThePageSizeAskedFor()
    {
        // Profiles.First() picks one profile from the class's own list. The file checked below is
        // named from that profile and the page size.
        var b = new DapperPragma { Profile = DapperPragma.Profiles.First(), PageSize = 16384, Lenght = 3 };
        b.Setup();
        b.IterationSetup();
        Assert.Equal(3, b.InsertBatch());
        Assert.Equal(16384, DapperDb.Scalar("DapperPragma_Safe_16384.db", "pragma page_size"));
        b.Cleanup();
    }

    [Fact]
    public void DapperPragmaSettingsInsertUnderEachPragmaOverride()
    {
        var journal = new DapperPragmaJournalMode { JournalMode = "persist", Lenght = 5 };
        journal.Setup();
        journal.IterationSetup();
        Assert.Equal(5, journal.InsertRawOne());
        // In persist mode SQLite keeps the -journal file after a commit instead of deleting it, so
        // finding the file shows the mode was applied.
        Assert.True(File.Exists(DapperDb.Path("DJM_persist.db-journal")));
        journal.Cleanup();

        var mmap = new DapperPragmaMmapSize { MmapSize = 4L * 1024 * 1024, Lenght = 5 };
        mmap.Setup();
        mmap.IterationSetup();
        Assert.Equal(5, mmap.InsertRawOne());
        Assert.Equal(5, mmap.ReadAll());
        mmap.Cleanup();

        var page = new DapperPragmaPageSize { PageSize = 1024, Lenght = 5 };
        page.Setup();
        page.IterationSetup();
        Assert.Equal(5, page.InsertRawOne());
        // Reads page_size back from DPS_1024.db on a separate connection, confirming that the
        // option reached the file.
        Assert.Equal(1024, DapperDb.Scalar("DPS_1024.db", "pragma page_size"));
        page.Cleanup();

        var cache = new DapperPragmaCacheSize { CacheSize = -16_000, Lenght = 5 };
        cache.Setup();
        cache.IterationSetup();
        Assert.Equal(5, cache.InsertRawOne());
        cache.Cleanup();

        var locking = new DapperPragmaLockingMode { LockingMode = "exclusive", Lenght = 5 };
        locking.Setup();
        locking.IterationSetup();
        Assert.Equal(5, locking.InsertRawOne());
        locking.Cleanup();
    }

    [Fact]
    public void DapperPragmaSweepKeepsItsFileAcrossCleanupAndSetup()
    {
        var b = new DapperPragmaSweep { Synchronous = "OFF", JournalMode = "wal", Lenght = 5 };
        b.Setup();
        b.IterationSetup();
        Assert.Equal(5, b.InsertRawOne());
        // Clearing the table again lets the second insert method start empty, so it also returns
        // 5.
        b.IterationSetup();
        Assert.Equal(5, b.InsertAutocommit());
        b.Cleanup();
        Assert.True(File.Exists(DapperDb.Path("DPS_OFF_wal.db")));
        // A fresh Setup on the kept file still sees the 5 rows the autocommit insert left behind,
        // so neither Cleanup nor Setup clears the data.
        b.Setup();
        Assert.Equal(5, DapperDb.Rows("DPS_OFF_wal.db"));
        b.Cleanup();
    }

    [Fact]
    public void DapperWalCheckpointManualTruncatesTheWal()
    {
        var b = new DapperWalCheckpoint { Strategy = CheckpointStrategy.ManualCheckpoint };
        b.Setup();
        b.IterationSetup();
        Assert.Equal(10_000, b.InsertInBatches());
        // A zero-length -wal file after 10,000 rows shows that the manual checkpoint truncated the
        // WAL rather than just copying it back.
        Assert.Equal(0, new FileInfo(DapperDb.Path("DapperWalCheckpoint_ManualCheckpoint.db-wal")).Length);
        b.Cleanup();
    }

    [Fact]
    public void DapperGcCollectStrategyInsertsUnderTheResetProfile()
    {
        var b = new DapperGcCollectStrategy { Lenght = 5, CollectEvery = 2 };
        b.Setup();
        b.IterationSetup();
        Assert.Equal(5, b.InsertWithGcCollect());
        Assert.Equal(5, DapperDb.Rows("DGC_sweep.db"));
        // With the reset profile no -wal file exists, so this run did not use WAL.
        Assert.False(File.Exists(DapperDb.Path("DGC_sweep.db-wal")));
    }

    [Fact]
    public void MobileDapperSweepsStoreInTheMobileLocation()
    {
        var raw = new DapperRawStatementMobile { Lenght = 5 };
        raw.Setup();
        raw.IterationSetup();
        Assert.Equal(5, raw.RawPInvoke());
        // MobileDir points the row count at the mobile storage location instead of the working
        // directory.
        Assert.Equal(5, DapperDb.Rows("DRS_mobile.db", dir: DapperDb.MobileDir));

        var journal = new DapperPragmaJournalModeMobile { JournalMode = "memory", Lenght = 5 };
        journal.Setup();
        journal.IterationSetup();
        Assert.Equal(5, journal.InsertRawOne());
        Assert.True(File.Exists(DapperDb.Path("DJMm_memory.db", DapperDb.MobileDir)));

        var begin = new DapperBeginModeMobile { BeginMode = "EXCLUSIVE", Lenght = 5 };
        begin.Setup();
        begin.IterationSetup();
        Assert.Equal(5, begin.BeginStandard());
        begin.IterationSetup();
        Assert.Equal(5, begin.BeginExplicit());
    }

    [Fact]
    public void CreateConnectionRefusesAJournalModeThatDidNotTake()
    {
        var options = SqliteOptions.Default with { JournalMode = "wal" };
        // An in-memory shared-cache database can only use the memory or off journal mode in
        // SQLite, so asking for wal leaves the mode at memory, and CreateConnection is expected to
        // throw with both modes named.
        var error = Assert.Throws<InvalidOperationException>(() => Probe.Open("file:DapperProbe?mode=memory&cache=shared", options));
        Assert.Contains("requested 'wal' but effective 'memory'", error.Message);
    }
}
