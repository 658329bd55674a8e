/*
 * Runs each LiteDB benchmark job through Setup, an optional IterationSetup, one or two methods and
 * Cleanup, then checks what was stored, found or counted. Field reads a private instance field by
 * name through reflection and casts it. Because of the null-forgiving operators, a misspelt or
 * renamed field shows up as a NullReferenceException. The class shares the FixedFiles collection
 * because SelectLite uses BenchmarkIndice3.db.
 */
using System.Reflection;
using LiteDB;
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Lite;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using APPBenchmark.Tests.Jobs;

namespace APPBenchmark.Tests.Lite;

/// <summary>
/// The Lite jobs run through their own classes: setup, one method, then what was stored or found.
/// </summary>
[Collection(FixedFiles.Name)]
public class LiteJobTests : IDisposable
{
    // SelectLite leaves BenchmarkIndice3.db behind.
    public void Dispose() => FixedFiles.Clean();

    internal static T Field<T>(object job, string name) =>
        (T)job.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(job)!;

    [Fact]
    public async Task CreateLiteIsolatedCommitsOneUnitOfWorkAndCleansUp()
    {
        var job = new CreateLiteIsolated { Lenght = 10 };
        job.Setup();
        job.IterationSetup();
        await job.VeiculoLiteOne();
        var veiculos = Field<LiteDatabase>(job, "liteDb").GetCollection<VeiculoBanco>("VeiculoBancoLite");
        // Expects ids 1 through 10, in that order, after one unit of work of ten vehicles.
        Assert.Equal(Enumerable.Range(1, 10), veiculos.FindAll().Select(v => v.Id));
        job.Cleanup();
        Assert.False(File.Exists("LiteIsolado.db"));
    }

    [Fact]
    public void SelectLiteFillsBothCollections()
    {
        var job = new SelectLite();
        job.Setup();
        job.BuscarComIndice();
        job.BuscarSemIndice();
        // After Setup and both searches, each collection, with and without the index, holds 999
        // people.
        Assert.Equal(999, Field<ILiteCollection<PessoaBanco>>(job, "pessoasComIndice").Count());
        Assert.Equal(999, Field<ILiteCollection<PessoaBanco>>(job, "pessoasSemIndice").Count());
        job.Cleanup();
    }

    [Fact]
    public void LiteIndexSweepFindsByIdAndByEstado()
    {
        var job = new LiteIndexSweep { Indexed = true, Lenght = 100 };
        job.Setup();
        Assert.Equal(51, job.QueryById());
        Assert.Equal(20, job.QueryByEstado());
        job.Cleanup();
    }

    [Fact]
    public void LiteConnectionStrategySweepInsertsInSharedMode()
    {
        var job = new LiteConnectionStrategySweep { ConnectionType = "Shared", Lenght = 20 };
        job.Setup();
        job.IterationSetup();
        // InsertBulk returns the number of rows it inserted, equal to Lenght.
        Assert.Equal(20, job.InsertBulk());
        // Resetting between the two methods means only PerOperation's rows are on disk, so the
        // count below is 20, not 40.
        job.IterationSetup();
        job.PerOperation();
        // Opens the temp file the Shared mode job writes and counts its Pessoa collection
        // directly.
        using (var db = new LiteDatabase(Path.Combine(Path.GetTempPath(), "LCS_Shared.db")))
            Assert.Equal(20, db.GetCollection<PessoaBanco>("Pessoa").Count());
        job.Cleanup();
    }

    [Fact]
    public void LiteUpsertSweepStoresEveryRecord()
    {
        var job = new LiteUpsertSweep { Lenght = 30 };
        job.Setup();
        job.IterationSetup();
        Assert.Equal(30, job.Insert());
        // As above, the reset leaves only Upsert's 30 records to count.
        job.IterationSetup();
        job.Upsert();
        using (var db = new LiteDatabase(Path.Combine(Path.GetTempPath(), "LUS_sweep.db")))
            Assert.Equal(30, db.GetCollection<PessoaBanco>("Pessoa").Count());
        job.Cleanup();
    }
}
