/*
 * Benchmarks inserting Pessoa and Veiculo records through Dapper repositories in three ways: each
 * insert with no unit of work, every insert of a run inside one unit of work committed at the end,
 * and a separate unit of work per insert. Setup builds the container once, resolves the shared
 * connection, factory, repositories and unit-of-work factory, and creates both tables.
 * IterationSetup empties the tables and resets the id counter before each iteration. Cleanup
 * closes the connection, clears pools and recreates the database file. CriarPessoa and
 * CriarVeiculo draw from the same counter.
 */
using BenchmarkDotNet.Attributes;
using Dapper;
using Microsoft.Data.Sqlite;
using System.Data.Common;

using Solribex.Framework.Aplicacao;
using Solribex.Infraestrutura.APPBenchmark.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Dapper.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Dapper.MapeamentoVeiculo;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using Solribex.Infraestrutura.Dapper.DataAccess;
using Solribex.Infraestrutura.Dapper.Transaction;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

[BenchmarkCategory("Dapper", "Anchor")]
public class CreateDapper: BenchmarkBase
{
    /// <summary>
    /// Static counter shared by both record builders; the prefix increment makes the first id after
    /// a reset equal to 1.
    /// </summary>
    private static int id = 0;

    private RepositorioPessoaDapper repositorioPessoa;
    private RepositorioVeiculoDapper repositorioVeiculo;
    private SqliteDbFactory dbFactory;
    private SqliteConnection db;
    private DapperUnitOfWorkFactory dapperUoW;
    private string? rootDir;

    /// <summary>
    /// Number of records each benchmark invocation inserts; BenchmarkDotNet runs every benchmark
    /// once for each value.
    /// </summary>
    [Params(10, 50, 200)]
    public int Lenght { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        try
        {
            Console.WriteLine($"DAPPER_SETUP: IsMobile={IsMobile}, rootDir_before={rootDir}");
            // On mobile rootDir stays null, and that same value is passed to the builder and to
            // PrepareDatabaseFile in Cleanup.
            rootDir = IsMobile ? null : Environment.CurrentDirectory;

            var builder = new DapperBenchmarkContainerBuilder(IsMobile, "DapperRepositorio.db", SqliteOptions.Default, rootDir: rootDir);

            var container = builder.Build();

            db = container.Resolve<SqliteConnection>();
            dbFactory = container.Resolve<SqliteDbFactory>();
            repositorioPessoa = container.Resolve<RepositorioPessoaDapper>();
            repositorioVeiculo = container.Resolve<RepositorioVeiculoDapper>();

            dapperUoW = container.Resolve<DapperUnitOfWorkFactory>();

            // Tables are created once, before any iteration, because IterationSetup deletes from
            // both and needs them to exist.
            repositorioPessoa.CriarEstrutura().GetAwaiter().GetResult();
            repositorioVeiculo.CriarEstrutura().GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            // The exception and its inner exception are logged, then rethrown with its original
            // stack, so the setup failure still stops the run.
            Console.Error.WriteLine($"DAPPER_SETUP_ERROR (IsMobile={IsMobile}, rootDir={rootDir}): {ex.GetType().Name}: {ex.Message}");
            if (ex.InnerException != null)
                Console.Error.WriteLine("DAPPER_SETUP_INNER: " + ex.InnerException.GetType().Name + ": " + ex.InnerException.Message);
            throw;
        }
    }

    [IterationSetup]
    public void IterationSetup()
    {
        // Runs directly on the resolved connection, outside any unit of work; resetting id to 0
        // makes the next created record get id 1.
        db.Execute("delete from Pessoa; delete from Veiculo;");
        id = 0;
    }

    [GlobalCleanup]
    public void Cleanup()
    {
        // Close and dispose first, then clear the pools, so pooled connections are released before
        // the database file is recreated.
        db.Close();

        db.Dispose();

        SqliteConnection.ClearAllPools();

        dbFactory.PrepareDatabaseFile("DapperRepositorio.db", recreate: true, dir: rootDir);
    }

    [Benchmark]
    public async Task PessoaDapper()
    {
        for (int i = 0; i < Lenght; i++)
        {
            var pessoa = CriarPessoa();

            await repositorioPessoa.Adicionar(pessoa).NoSync();
        }
    }

    /// <summary>
    /// BenchmarkDotNet reports the other benchmarks' ratios relative to this one.
    /// </summary>
    [Benchmark(Baseline = true)]
    public async Task VeiculoDapper()
    {
        for (int i = 0; i < Lenght; i++)
        {
            var veiculo = CriarVeiculo();

            await repositorioVeiculo.Adicionar(veiculo).NoSync();
        }
    }

    [Benchmark]
    public async Task PessoaDapperOne()
    {
        // One unit of work spans the whole loop; if an Adicionar call throws, Commit is skipped
        // and the using still disposes it.
        using var unitOfWork = dapperUoW.Create();

        await unitOfWork.Begin().WithSync();

        for (int i = 0; i < Lenght; i++)
        {
            var pessoa = CriarPessoa();

            await repositorioPessoa.Adicionar(pessoa, unitOfWork.Context).WithSync();
        }

        unitOfWork.Commit();
    }

    [Benchmark]
    public async Task VeiculoDapperOne()
    {
        using var unitOfWork = dapperUoW.Create();

        await unitOfWork.Begin().WithSync();

        for (int i = 0; i < Lenght; i++)
        {
            var veiculo = CriarVeiculo();

            await repositorioVeiculo.Adicionar(veiculo, unitOfWork.Context).WithSync();
        }

        unitOfWork.Commit();
    }

    [Benchmark]
    public async Task PessoaDapperTransaction()
    {
        for (int i = 0; i < Lenght; i++)
        {
            // The using is scoped to the loop body, so each record gets its own unit of work that
            // is begun, committed and disposed in every pass.
            using var unitOfWork = dapperUoW.Create();

            await unitOfWork.Begin().WithSync();

            var pessoa = CriarPessoa();

            await repositorioPessoa.Adicionar(pessoa, unitOfWork.Context).WithSync();

            unitOfWork.Commit();
        }
    }

    [Benchmark]
    public async Task VeiculoDapperTransaction()
    {

        for (int i = 0; i < Lenght; i++)
        {
            using var unitOfWork = dapperUoW.Create();

            await unitOfWork.Begin().WithSync();

            var veiculo = CriarVeiculo();

            await repositorioVeiculo.Adicionar(veiculo, unitOfWork.Context).WithSync();

            unitOfWork.Commit();
        }
    }

    VeiculoTeste CriarVeiculo()
    {
        return new VeiculoTeste(new IdentidadeVeiculoTeste(++id),
               $"Veiculo {id}", $"email_{id}@email.com", id,
               1, 2, 3, 4, 5, 6, 7, 8, 9, 10,
               11, 12, 13, 14, 15, 16, 17, 18, 19, 20,
               21, 22, 23, 24, 25, 26, 27, 28, 29, 30, "SP");
    }

    Pessoa CriarPessoa()
    {
        // With Lenght 10, a PessoaDapper run after the reset inserts ids 1 to 10.
        return new Pessoa(new IdentidadePessoa(++id), $"Pessoa {id}", $"email_{id}@email.com", id, "SP");
    }
}
