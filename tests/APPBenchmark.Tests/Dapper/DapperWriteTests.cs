/*
 * Test helpers and write-side tests for the Dapper benchmarks. DapperDb opens a benchmark's
 * database file on a non-pooled read-write connection of its own, so the tests can check row
 * counts and scalar values independently of the benchmark's connection. Iteration reproduces how
 * BenchmarkDotNet pairs an iteration setup with a workload method. The tests run each benchmark
 * through Setup, IterationSetup, the method and Cleanup, then compare the returned count with the
 * file.
 */
using BenchmarkDotNet.Running;
using Dapper;
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper.Strategies;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.APPBenchmark.BenchmarkMobile.Dapper;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace APPBenchmark.Tests.Dapper;

/// <summary>
/// Reads a benchmark's database file through a connection of its own.
/// </summary>
internal static class DapperDb
{
    /// <summary>
    /// Uses the base directory of a SqliteFilePathFactory built with true, which is where the
    /// mobile variants write their files.
    /// </summary>
    public static string MobileDir => new SqliteFilePathFactory(true).BaseDirectory;

    public static string Path(string file, string? dir = null) => System.IO.Path.Combine(dir ?? Environment.CurrentDirectory, file);

    /// <summary>
    /// Mode ReadWrite without Create makes opening a missing file fail instead of creating an empty
    /// one. Pooling=false releases the handle on dispose, so later File.Exists checks and deletes
    /// see the real state.
    /// </summary>
    public static long Scalar(string file, string sql, string? dir = null)
    {
        using var connection = new SqliteConnection(new SqliteConnectionStringBuilder
        {
            DataSource = Path(file, dir), Pooling = false, Mode = SqliteOpenMode.ReadWrite,
        }.ConnectionString);
        connection.Open();
        return connection.ExecuteScalar<long>(sql);
    }

    /// <summary>
    /// The table name is placed into the SQL text as is, so it must be a plain identifier.
    /// </summary>
    public static long Rows(string file, string table = "Pessoa", string? dir = null) => Scalar(file, $"select count(*) from {table}", dir);

    /// <summary>
    /// One iteration as BenchmarkDotNet runs it: the iteration setup it joins to the method, then the method.
    /// </summary>
    public static object? Iteration(object job, string method)
    {
        // TypeToBenchmarks expands every parameter combination. The first case whose workload
        // method has the given name is taken, and only its descriptor is used, so the job keeps
        // its own property values.
        var descriptor = BenchmarkConverter.TypeToBenchmarks(job.GetType()).BenchmarksCases.First(c => c.Descriptor.WorkloadMethod.Name == method).Descriptor;
        // The null check covers a method that has no iteration setup attached.
        descriptor.IterationSetupMethod?.Invoke(job, null);
        return descriptor.WorkloadMethod.Invoke(job, null);
    }
}

public class DapperWriteTests
{
    [Fact]
    public void DapperAotInsertsAboveTheSeededBaseAndCleanupRemovesTheFile()
    {
        var b = new DapperAot { Lenght = 5 };
        b.Setup();
        b.IterationSetup();
        Assert.Equal(5, b.InsertDapper());
        // 1,005 is the 1,000 seeded rows plus the 5 inserted.
        Assert.Equal(1005, b.ReadManual());
        b.Cleanup();
        Assert.False(File.Exists(DapperDb.Path("DapperAot.db")));
    }

    [Fact]
    public void DapperAotSourceGenInsertsThroughTheGeneratedCommand()
    {
        var b = new DapperAotSourceGen { Lenght = 5 };
        b.Setup();
        b.IterationSetup();
        Assert.Equal(5, b.InsertDapperAot());
        Assert.Equal(1005, DapperDb.Rows("DapperAotSourceGen.db"));
        Assert.Equal(1005, b.ReadDapperAot());
        b.Cleanup();
    }

    [Fact]
    public async Task DapperAsyncWritesFromSeveralConnectionsAtOnce()
    {
        var b = new DapperAsync { Lenght = 8 };
        b.Setup();
        b.IterationSetup();
        // Four concurrent writers together report 8 rows, and the file then holds 16 rows in
        // total.
        Assert.Equal(8, await b.WriteConcurrency(4));
        Assert.Equal(16, DapperDb.Rows("DapperAsync.db"));
        Assert.Equal(8, await b.ReadConcurrency(4));
        b.Cleanup();
    }

    [Fact]
    public void DapperBatchSizeCommitsEveryBatchIncludingTheShortLastOne()
    {
        var b = new DapperBatchSize { BatchSize = 3, Lenght = 10 };
        b.Setup();
        b.IterationSetup();
        // With BatchSize 3 and 10 rows, the batches are 3, 3, 3 and a short last batch of 1, and
        // all 10 rows must arrive.
        Assert.Equal(10, b.InsertInBatches());
        Assert.Equal(10, DapperDb.Rows("DapperBatchSize_3.db"));
        b.Cleanup();
    }

    [Fact]
    public void DapperBufferStrategyStoresInTheWorkingDirectoryAndItsMobileVariantInTheMobileLocation()
    {
        // A null directory means the working directory. The mobile subclass is expected to write
        // the same file name under MobileDir.
        foreach (var (b, dir) in new (DapperBufferStrategy, string?)[] { (new DapperBufferStrategy { Lenght = 5 }, null), (new DapperBufferStrategyMobile { Lenght = 5 }, DapperDb.MobileDir) })
        {
            b.Setup();
            b.IterationSetup();
            Assert.Equal(5, b.BufferArrayPool());
            Assert.Equal(5, DapperDb.Rows("DapperBufferStrategy.db", dir: dir));
            b.Cleanup();
        }
    }

    [Fact]
    public void DapperBufferedSerializationWritesOneBlobPerVehicle()
    {
        var b = new DapperBufferedSerialization { Lenght = 4 };
        b.Setup();
        b.IterationSetup();
        Assert.Equal(4, b.WriteMemoryPooled());
        // Each of the four stored blobs must be longer than 100 bytes.
        Assert.Equal(4, DapperDb.Scalar("DapperBufferedSerialization.db", "select count(*) from Entidade where length(Entidade) > 100"));
        b.Cleanup();
    }

    [Fact]
    public async Task DapperCommandInsertsEveryRowWithEachInserter()
    {
        // One inserter is set before Setup. The loop then switches inserters on the same instance,
        // and IterationSetup clears the table, so each inserter adds exactly 7 rows.
        var b = new DapperCommand { Lenght = 7, Inserter = DapperCommand.Inserters.First() };
        b.Setup();
        foreach (var inserter in DapperCommand.Inserters)
        {
            b.Inserter = inserter;
            b.IterationSetup();
            Assert.Equal(7, await b.Insert());
            Assert.Equal(7, DapperDb.Rows("DapperCommand.db"));
        }

        b.Cleanup();
    }

    [Fact]
    public async Task DapperCommandFlagsReadsTheSeedAndInsertsWithoutCache()
    {
        var b = new DapperCommandFlags { Lenght = 6 };
        b.Setup();
        b.IterationSetup();
        Assert.Equal(6, await b.QueryUnbufferedAsync());
        Assert.Equal(6, b.InsertNoCache());
        // 12 is the 6 rows read from the seed plus the 6 inserted without cache.
        Assert.Equal(12, b.QueryPipelined());
        b.Cleanup();
    }

    [Fact]
    public void DapperConnectionInsertsAndFindsRowsWithEveryConnectionProfile()
    {
        foreach (var profile in DapperConnection.Profiles)
        {
            var b = new DapperConnection { Profile = profile, Lenght = 5 };
            b.Setup();
            b.IterationSetup();
            Assert.Equal(5, b.Insert());
            Assert.Equal(5, b.SelectById());
            // In-memory profiles have no file to count. File profiles must hold 205 rows, five
            // more than 200.
            if (!profile.InMemory) Assert.Equal(205, DapperDb.Rows($"DapperConnection_{profile.Name}.db"));
            b.Cleanup();
        }
    }

    [Fact]
    public void DapperIdentityGivesEachRowItsOwnRowid()
    {
        var b = new DapperIdentity { Lenght = 5 };
        b.Setup();
        b.IterationSetup();
        Assert.Equal(5, b.ImplicitRowid());
        Assert.Equal(5, b.Autoincrement());
        Assert.Equal(5, DapperDb.Scalar("DapperIdentity.db", "select max(Id) from PessoaAuto"));
        b.Cleanup();
    }

    /// <summary>
    /// Records the transaction each call receives, then hands the work to a SyncInserter so the
    /// rows are still written.
    /// </summary>
    private sealed class RecordingInserter : PessoaInserter
    {
        public List<SqliteTransaction?> Transactions { get; } = [];

        public string Name => "Recording";

        public Task<int> Insert(IReadOnlyList<PessoaBanco> pessoas, SqliteConnection connection, SqliteTransaction transaction)
        {
            Transactions.Add(transaction);
            // The same transaction argument, null included, is passed on unchanged.
            return new SyncInserter().Insert(pessoas, connection, transaction);
        }
    }

    [Fact]
    public void DapperMassiveSweepInsertsThroughTheChosenInserterInEachMode()
    {
        var b = new DapperMassiveSweep { Lenght = 5, Pragma = DapperMassiveSweep.PragmaProfiles.First(), Inserter = DapperMassiveSweep.Inserters.Last(), Transaction = DapperMassiveSweep.TxMode.One };
        b.Setup();
        b.IterationSetup();
        Assert.Equal(5, b.Insert());
        b.Cleanup();

        var inserter = new RecordingInserter();
        var autocommit = new DapperMassiveSweep { Lenght = 5, Pragma = DapperMassiveSweep.PragmaProfiles.First(), Inserter = inserter, Transaction = DapperMassiveSweep.TxMode.Autocommit };
        autocommit.Setup();
        autocommit.IterationSetup();
        Assert.Equal(5, autocommit.Insert());
        // Autocommit mode is expected to call the inserter exactly once, with a null transaction.
        Assert.Equal([null], inserter.Transactions);
        autocommit.Cleanup();
    }

    [Fact]
    public async Task DapperMultiValuesSendsTheRemainderInALastShorterCommand()
    {
        var b = new DapperMultiValues { Lenght = 7, RowsPerCommand = 3 };
        b.Setup();
        b.IterationSetup();
        // With 3 rows per command, 7 rows go out as 3, 3 and a last command of 1.
        Assert.Equal(7, await b.Insert());
        Assert.Equal(7, DapperDb.Rows("DapperMultiValues_3.db"));
        b.Cleanup();
    }

    [Fact]
    public void DapperPreparedLifetimeReusesThePreparedCommand()
    {
        var b = new DapperPreparedLifetime { Lenght = 10 };
        b.Setup();
        b.IterationSetup();
        Assert.Equal(10, b.PreparedPerConnection());
        Assert.Equal(10, DapperDb.Rows("DapperPreparedLifetime.db"));
        b.Cleanup();
    }

    [Fact]
    public void DapperTransactionReleasesEverySavepoint()
    {
        var b = new DapperTransaction { Lenght = 150 };
        b.Setup();
        b.IterationSetup();
        // All 150 rows must be present after every savepoint is released.
        Assert.Equal(150, b.Savepoints());
        Assert.Equal(150, DapperDb.Rows("DapperTransaction.db"));
        b.Cleanup();
    }
}
