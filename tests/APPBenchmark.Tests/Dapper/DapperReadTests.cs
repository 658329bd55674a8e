/*
 * xUnit tests run the read-oriented Dapper benchmark classes through their lifecycle methods and
 * assert on the counts and sizes they return, sometimes confirming the results against the
 * database file through DapperDb.
 */
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

namespace APPBenchmark.Tests.Dapper;

public class DapperReadTests
{
    [Fact]
    public void DapperReadFindsTheSeededRowsAndTheWholeBlob()
    {
        var b = new DapperRead();
        b.Setup();
        // Expects 200 × 10,001 = 2,000,200 from the single QueryMultiple round trip.
        Assert.Equal(200 * 10_001L, b.QueryMultipleOneRoundtrip());
        // The sequential blob read must return the full 1,048,576 bytes.
        Assert.Equal(1024 * 1024L, b.BlobSequentialAccess());
        b.Cleanup();
        Assert.False(File.Exists(DapperDb.Path("DapperRead.db")));
    }

    [Fact]
    public void DapperEnvironmentInsertsAndReadsInEveryStorage()
    {
        foreach (var storage in DapperEnvironment.StorageProfiles)
        {
            var b = new DapperEnvironment { Storage = storage, Lenght = 100 };
            b.Setup();
            b.IterationSetup();
            Assert.Equal(100, b.InsertBatch());
            // Each storage profile is expected to report 200 rows read after inserting Lenght =
            // 100.
            Assert.Equal(200, b.ReadAll());
            b.Cleanup();
        }
    }

    [Fact]
    public void DapperMappingMaterializesTheRowsEveryWay()
    {
        var b = new DapperMapping { Rows = 100 };
        b.Setup();
        Assert.Equal(100, b.QueryWithTypeHandler());
        Assert.Equal(100, b.QueryTypeMap());
        Assert.Equal(100, b.IlEmitMapper());
        b.Cleanup();
    }

    [Fact]
    public void DapperSchemaReadUsesTheCoveringIndex()
    {
        var b = new DapperSchemaRead { Index = IndexStrategy.Covering, Rows = 1000 };
        b.Setup();
        Assert.Equal(200, b.FetchByEmail());
        // Looks the index up by name in sqlite_master, so the count is 1 only when the covering
        // index was actually created.
        Assert.Equal(1, DapperDb.Scalar("DapperSchemaRead_Covering_1000.db", "select count(*) from sqlite_master where name = 'IxPessoaEmailCovering'"));
        b.Cleanup();
    }

    [Fact]
    public void DapperSchemaWriteInsertsIntoEverySchema()
    {
        foreach (var schema in DapperSchemaWrite.Schemas)
        {
            var b = new DapperSchemaWrite { Schema = schema, Lenght = 5 };
            b.Setup();
            b.IterationSetup();
            Assert.Equal(5, b.Insert());
            // Each schema has its own file and table name, taken from the schema entry itself.
            Assert.Equal(5, DapperDb.Rows($"DapperSchema_{schema.Name}.db", schema.Table));
            b.Cleanup();
        }
    }

    [Fact]
    public void DapperSerializationWritesAndReadsEveryFormat()
    {
        var b = new DapperSerialization { Lenght = 3 };
        b.Setup();
        b.IterationSetup();
        Func<int>[] methods =
        [
            b.WriteTyped, b.WriteJson, b.WriteJsonSourceGen, b.WriteMemory, b.WritePack, b.WritePackTypeless, b.WriteProto,
            b.ReadTyped, b.ReadJson, b.ReadJsonSourceGen, b.ReadMemory, b.ReadPack, b.ReadPackTypeless, b.ReadProto,
        ];
        // All fourteen write and read variants share one instance, and each must report Lenght =
        // 3.
        Assert.All(methods, m => Assert.Equal(3, m()));
        Assert.Equal(3, DapperDb.Rows("DapperSerialization.db", "E_Proto"));
        b.Cleanup();
    }

    [Fact]
    public void DapperOverflowReadSweepStoresThePayloadOfEveryRow()
    {
        var b = new DapperOverflowReadSweep { RowSize = 4096, Lenght = 5 };
        b.Setup();
        b.IterationSetup();
        Assert.Equal(5, b.InsertWithPayload());
        // 5 rows × 4096 bytes = 20,480 bytes of BlobData in total.
        Assert.Equal(5 * 4096, DapperDb.Scalar("DOR_4096.db", "select sum(length(BlobData)) from Pessoa"));
        // Runs through DapperDb.Iteration so the iteration setup that BenchmarkDotNet pairs with
        // ReadWithPayload runs first. The unchanged sum afterwards shows that the read left the
        // payloads intact.
        Assert.Equal(5, DapperDb.Iteration(b, nameof(b.ReadWithPayload)));
        Assert.Equal(5 * 4096, DapperDb.Scalar("DOR_4096.db", "select sum(length(BlobData)) from Pessoa"));
        b.Cleanup();
    }
}
