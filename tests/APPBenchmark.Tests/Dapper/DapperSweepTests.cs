/*
 * xUnit tests cover the smaller Dapper sweep benchmarks in groups. Each test builds an instance,
 * calls Setup and, where the method needs it, IterationSetup, runs one or two methods and checks
 * the result or a value in the file. Several groups also check that a method leaves shared process
 * state, file layout or schema as it found them.
 */
using System.Runtime;
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

namespace APPBenchmark.Tests.Dapper;

public class DapperSweepTests
{
    [Fact]
    public void DapperInsertStatementSweepsInsertThroughPreparedCommandsAndReturning()
    {
        var raw = new DapperRawStatementSweep { Lenght = 5 };
        raw.Setup();
        raw.IterationSetup();
        Assert.Equal(5, raw.DapperPrepared());
        Assert.Equal(5, DapperDb.Rows("DRS_sweep.db"));

        var returning = new DapperReturningClause { Lenght = 5 };
        returning.Setup();
        returning.IterationSetup();
        Assert.Equal(5, returning.InsertReturning());
    }

    [Fact]
    public void DapperDesignChoiceSweepsInsertAsyncAndFillLists()
    {
        var async = new DapperAsyncSweep { Lenght = 5 };
        async.Setup();
        async.IterationSetup();
        Assert.Equal(5, async.Async());
        Assert.Equal(5, DapperDb.Rows("DAS_sweep.db"));
        // WithCapacity is called without Setup and is expected to return Lenght, here 7.
        Assert.Equal(7, new DapperListCapacitySweep { Lenght = 7 }.WithCapacity());

        var begin = new DapperBeginModeSweep { BeginMode = "IMMEDIATE", Lenght = 5 };
        begin.Setup();
        begin.IterationSetup();
        Assert.Equal(5, begin.BeginStandard());
        // Clears the table between the two begin modes so each one inserts into an empty table.
        begin.IterationSetup();
        Assert.Equal(5, begin.BeginExplicit());
        // Counts only rows with a non-null Nome, showing that the explicit-begin insert filled
        // that column.
        Assert.Equal(5, DapperDb.Scalar("DBM_IMMEDIATE.db", "select count(*) from Pessoa where Nome is not null"));
    }

    [Fact]
    public void DapperAllocationAndSchemaSweepsSerializeAndStoreInEachSchema()
    {
        var pooling = new DapperSerializationPooling { Lenght = 5 };
        pooling.Setup();
        // The pooled-buffer and new-array JSON paths must produce the same result.
        Assert.Equal(pooling.JsonNewArray(), pooling.JsonArrayPool());
        Assert.Equal(1000, new DapperDotNetFeatures { Lenght = 1000 }.Interlocked());

        var strict = new DapperSchemaOptimization { Schema = "strict", Lenght = 5 };
        strict.Setup();
        strict.IterationSetup();
        Assert.Equal(5, strict.InsertRaw());
        Assert.Equal(1, strict.ReadById());
        var read = new DapperSchemaOptimization { Schema = "default", Lenght = 5 };
        read.Setup();
        // The second instance gets no IterationSetup call. Going through DapperDb.Iteration runs
        // whatever iteration setup BenchmarkDotNet pairs with ReadById.
        Assert.Equal(1, DapperDb.Iteration(read, nameof(read.ReadById)));

        var buffering = new DapperDoubleBuffering { Lenght = 150 };
        buffering.Setup();
        buffering.IterationSetup();
        Assert.Equal(150, buffering.DoubleBuffer());
        // Sequential reruns the same rows that DoubleBuffer already stored, so SQLite rejects them
        // with error 19, its constraint-violation code.
        var duplicate = Assert.Throws<InvalidOperationException>(() => buffering.Sequential());
        Assert.StartsWith("SQLite error 19", duplicate.Message);
    }

    [Fact]
    public void DapperQueryAndCompressionSweepsGroupSortAndCompress()
    {
        var group = new DapperCteGroupBySweep { Lenght = 10 };
        group.Setup();
        Assert.Equal(10, group.GroupBySql());
        Assert.Equal(1, group.CteWindow());

        var sort = new DapperThreadedSort { ThreadCount = 4, Lenght = 50 };
        sort.Setup();
        sort.CreateIndex();
        // Calling CreateIndex twice must not throw.
        sort.CreateIndex();
        Assert.Equal(50, sort.OrderByLarge());

        var compression = new DapperCompressionBenchmark { Size = 4096 };
        compression.Setup();
        // For a 4096-byte input, the Brotli result must be smaller than the uncompressed size.
        Assert.True(compression.BrotliCompress() < compression.NoCompression());
    }

    [Fact]
    public void DapperOperationalSweepsBackUpMigrateAndInsert()
    {
        var gc = new DapperGcLatencyModes { Lenght = 5 };
        gc.Setup();
        gc.IterationSetup();
        // The latency mode is captured first so the test can require LowLatency to restore it on
        // the way out.
        var mode = GCSettings.LatencyMode;
        Assert.Equal(5, gc.LowLatency());
        Assert.Equal(mode, GCSettings.LatencyMode);

        var integrity = new DapperIntegrityCheck { Lenght = 50 };
        integrity.Setup();
        // The integrity check returns the length of "ok", which is 2.
        Assert.Equal("ok".Length, integrity.IntegrityCheck());

        var backup = new DapperBackupStrategies { Lenght = 50 };
        backup.Setup();
        Assert.True(backup.FileCopy() > 0);
        Assert.True(backup.VacuumInto() > 0);
        // The VACUUM INTO output must not be left next to the database afterwards.
        Assert.False(File.Exists(DapperDb.Path("DBS_sweep.db.backup_vacuum")));

        var migrations = new DapperSchemaMigrations { Lenght = 5 };
        migrations.Setup();
        migrations.AddColumn();
        migrations.DropColumn();
        migrations.AddColumn();
        Assert.Equal(1, DapperDb.Scalar("DSM_sweep.db", "select count(*) from pragma_table_info('Pessoa') where name = 'Telefone'"));

        var fsync = new DapperFsyncLatency { Synchronous = "FULL" };
        fsync.Setup();
        fsync.IterationSetup();
        // Under synchronous FULL, the transactional insert writes one row.
        Assert.Equal(1, fsync.TransactionInsert());

        var orm = new DapperOrmSpectrum { Lenght = 5 };
        orm.Setup();
        orm.IterationSetup();
        Assert.Equal(5, orm.Dapper());
        Assert.Equal(5, DapperDb.Rows("DOS_sweep.db"));
        orm.IterationSetup();
        Assert.Equal(5, orm.AdoNetRaw());
    }
}
