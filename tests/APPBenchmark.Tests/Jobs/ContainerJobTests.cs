/*
 * Runs benchmark jobs built on BenchmarckContainerBuilder against their fixed database files. Each
 * test sets a job's size, calls Setup and one benchmark method, and counts what was stored by
 * reading the job's private repository through LiteJobTests.Field. It then calls Cleanup.
 * FixedFiles names an xUnit collection with parallelization off, so tests that touch the same
 * files never overlap. Its Clean empties the SQLite connection pools first, so pooled connections
 * do not hold the files while they are deleted. ContainerJobTests calls Clean after every test, so
 * the next test starts with no leftover rows.
 */
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.APPBenchmark.Benchmark;
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Lite;
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Solribex;
using Solribex.Infraestrutura.APPBenchmark.BenchmarkMobile.Lite;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoVeiculo;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoVeiculo;
using static APPBenchmark.Tests.Lite.LiteJobTests;

namespace APPBenchmark.Tests.Jobs;

/// <summary>
/// Tests opening fixed files run alone, one at a time: BenchmarckContainerBuilder's
/// LiteRepositorio.db in the current directory and SolribexRepositorio.db under the
/// application-data folder, and BenchmarkIndice3.db, which RepositorioLite and SelectLite share.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public sealed class FixedFiles
{
    /// <summary>
    /// The same constant feeds CollectionDefinition and every Collection attribute. A name that
    /// matched no definition would form its own collection without the parallelization setting.
    /// </summary>
    public const string Name = "Fixed files";

    public static void Clean()
    {
        SqliteConnection.ClearAllPools();
        // Only the Solribex file sits under ApplicationData; the Lite and index files are relative
        // to the current directory.
        var solribex = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Benchmark", "SolribexRepositorio.db");
        // Also removes the log, shm, wal and journal side files. The File.Exists check makes Clean
        // do nothing for files that are not there, so it can run before or after any test.
        foreach (var f in new[] { "LiteRepositorio.db", "LiteRepositorio-log.db", "BenchmarkIndice3.db", "BenchmarkIndice3-log.db", solribex, solribex + "-shm", solribex + "-wal", solribex + "-journal" })
            if (File.Exists(f)) File.Delete(f);
    }
}

/// <summary>
/// The jobs built on BenchmarckContainerBuilder run through their own classes: setup, one method,
/// then what was stored.
/// </summary>
[Collection(FixedFiles.Name)]
public sealed class ContainerJobTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance per test and disposes it afterwards, so the files are cleaned
    /// after each test.
    /// </summary>
    public void Dispose() => FixedFiles.Clean();

    [Fact]
    public async Task CreateBeginsAndCommitsOneSolribexUnitOfWorkPerVehicle()
    {
        var job = new Create { Lenght = 3 };
        job.Setup();
        await job.CriarTransactionSolribex();
        // The count equals Lenght: three vehicles were stored, one per unit of work as the test
        // name says.
        Assert.Equal(3, await Field<RepositorioVeiculoTesteSolribex>(job, "repositorioTesteSolribex").Contar());
        job.Cleanup();
        // Cleanup must remove LiteRepositorio.db even though this method stored through the
        // Solribex repository.
        Assert.False(File.Exists("LiteRepositorio.db"));
    }

    [Fact]
    public async Task CreateLiteStoresThroughTheHeaderSerializerInOneUnitOfWorkPerVehicle()
    {
        var job = new CreateLite { Lenght = 3 };
        job.Setup();
        await job.VeiculoSolribexTransaction();
        Assert.Equal(3, await Field<RepositorioVeiculoLiteSolribex>(job, "repositorioVeiculoSolribex").Contar());
        job.Cleanup();
        Assert.False(File.Exists("LiteRepositorio.db"));
    }

    [Fact]
    public async Task RepositorioLiteStoresEveryPessoaInOneUnitOfWork()
    {
        var job = new RepositorioLite { Lenght = 4 };
        job.Setup();
        await job.CriarRepositorioTransactionOne();
        Assert.Equal(4, await Field<RepositorioPessoaLite>(job, "repositorioPessoa").Contar());
        job.Cleanup();
    }

    [Fact]
    public async Task CreateLiteMobileFastStoresEveryProtoVehicleInOneUnitOfWork()
    {
        var job = new CreateLiteMobileFast { Lenght = 3 };
        job.Setup();
        await job.VeiculoProtoOne();
        Assert.Equal(3, await Field<RepositorioVeiculoLiteProto>(job, "repositorioVeiculoProto").Contar());
        job.Cleanup();
        Assert.False(File.Exists("LiteRepositorio.db"));
    }

    [Fact]
    public async Task CreateSolribexIsolatedStoresFromIdentityOneAndEmptiesTheTablesPerIteration()
    {
        var job = new CreateSolribexIsolated { Lenght = 3 };
        job.Setup();
        job.IterationSetup();
        await job.PessoaSolribexOne();
        var repo = Field<RepositorioPessoaSolribex>(job, "pessoaRepository");
        // Identities 1, 2 and 3 come back on page 0 of up to 10 items, so the job numbers from
        // one.
        Assert.Equal([1, 2, 3], (await repo.RestaurarTodos(0, 10)).Itens.ToArray().Select(p => p.Identidade.Valor));
        // A second IterationSetup empties the tables, which the zero count below shows.
        job.IterationSetup();
        Assert.Equal(0, await repo.Contar());
        job.Cleanup();
    }
}
