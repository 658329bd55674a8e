/*
 * Measures inserting Lenght people or test vehicles through the Solribex repositories into SQLite,
 * in three ways: with no unit of work, with one unit of work around the whole batch, and with one
 * unit of work per record. Setup runs once: it builds the container, resolves the two repositories
 * and the unit of work factory, creates their structures and opens a separate maintenance
 * connection. Before each iteration that connection empties every user table and resets the shared
 * id counter, so each run inserts into empty tables with ids starting at 1.
 */
using Solribex.Framework.Infraestrutura.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoVeiculo;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using Solribex.Framework.Aplicacao;
using BenchmarkDotNet.Attributes;
using Microsoft.Data.Sqlite;
using Dapper;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Solribex;

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Solribex", "Isolated")]
public class CreateSolribexIsolated : BenchmarkBase
{
    /// <summary>
    /// Shared by CreatePessoa and CreateVeiculo and pre-incremented, so after a reset the first
    /// record created gets id 1, the next 2, and so on.
    /// </summary>
    private static int id;
    private RepositorioPessoaSolribex pessoaRepository = null!;
    private RepositorioVeiculoTesteSolribex veiculoRepository = null!;
    private UnitOfWorkFactory unitOfWorkFactory = null!;
    /// <summary>
    /// Kept open from Setup to Cleanup and used only to empty the tables between iterations, apart
    /// from the repositories' own access.
    /// </summary>
    private SqliteConnection maintenance = null!;

    [Params(10, 50, 200)]
    public int Lenght { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        Container container = new BenchmarckContainerBuilder(IsMobile).Build();
        pessoaRepository = container.Resolve<RepositorioPessoaSolribex>(null);
        veiculoRepository = container.Resolve<RepositorioVeiculoTesteSolribex>(null);
        unitOfWorkFactory = container.Resolve<UnitOfWorkFactory>(null);
        // Runs the async structure creation to completion synchronously, since Setup returns void
        // and the tables must exist before any benchmark runs.
        pessoaRepository.CriarEstrutura(null).GetAwaiter().GetResult();
        veiculoRepository.CriarEstrutura(null).GetAwaiter().GetResult();

        // Opens the maintenance connection with the same connection string the container holds, so
        // it empties the tables the repositories write to.
        var builder = container.Resolve<SqliteConnectionStringBuilder>(null);
        maintenance = new SqliteConnection(builder.ConnectionString);
        maintenance.Open();
    }

    [IterationSetup]
    public void IterationSetup()
    {
        // Tables whose names start with sqlite_ are excluded from the listing, so internal tables
        // are not emptied.
        var tabelas = maintenance.Query<string>("select name from sqlite_master where type = 'table' and name not like 'sqlite_%'").AsList();
        foreach (var tabela in tabelas)
            maintenance.Execute("delete from \"" + tabela.Replace("\"", "\"\"") + "\"");
        // Without this reset ids would keep growing across iterations, even though the tables are
        // emptied before each one.
        id = 0;
    }

    [GlobalCleanup]
    public void Cleanup()
    {
        maintenance.Close();
        maintenance.Dispose();
        // Releases pooled connections as well, since closing only returns this connection to the
        // pool.
        SqliteConnection.ClearAllPools();
    }

    [Benchmark(Baseline = true)]
    public async Task PessoaSolribex()
    {
        for (int i = 0; i < Lenght; i++)
        {
            var pessoa = CreatePessoa();
            // A null context passes no unit of work, unlike the One and Transaction variants,
            // which pass unitOfWork.Context.
            await pessoaRepository.Adicionar(pessoa, null).WithSync();
        }
    }

    [Benchmark]
    public async Task VeiculoSolribex()
    {
        for (int i = 0; i < Lenght; i++)
        {
            var veiculo = CreateVeiculo();
            await veiculoRepository.Adicionar(veiculo, null).WithSync();
        }
    }

    [Benchmark]
    public async Task PessoaSolribexOne()
    {
        // A single unit of work wraps all Lenght inserts: one Begin before the loop and one Commit
        // after it.
        using (var unitOfWork = unitOfWorkFactory.Create(default))
        {
            await unitOfWork.Begin().WithSync();
            for (int i = 0; i < Lenght; i++)
            {
                var pessoa = CreatePessoa();
                await pessoaRepository.Adicionar(pessoa, unitOfWork.Context).WithSync();
            }
            unitOfWork.Commit();
        }
    }

    [Benchmark]
    public async Task VeiculoSolribexOne()
    {
        using (var unitOfWork = unitOfWorkFactory.Create(default))
        {
            await unitOfWork.Begin().WithSync();
            for (int i = 0; i < Lenght; i++)
            {
                var veiculo = CreateVeiculo();
                await veiculoRepository.Adicionar(veiculo, unitOfWork.Context).WithSync();
            }
            unitOfWork.Commit();
        }
    }

    /// <summary>
    /// One unit of work per record, so Lenght begin/commit pairs, compared with a single pair in
    /// PessoaSolribexOne.
    /// </summary>
    [Benchmark]
    public async Task PessoaSolribexTransaction()
    {
        for (int i = 0; i < Lenght; i++)
        {
            using (var unitOfWork = unitOfWorkFactory.Create(default))
            {
                await unitOfWork.Begin().WithSync();
                var pessoa = CreatePessoa();
                await pessoaRepository.Adicionar(pessoa, unitOfWork.Context).WithSync();
                unitOfWork.Commit();
            }
        }
    }

    [Benchmark]
    public async Task VeiculoSolribexTransaction()
    {
        for (int i = 0; i < Lenght; i++)
        {
            using (var unitOfWork = unitOfWorkFactory.Create(default))
            {
                await unitOfWork.Begin().WithSync();
                var veiculo = CreateVeiculo();
                await veiculoRepository.Adicionar(veiculo, unitOfWork.Context).WithSync();
                unitOfWork.Commit();
            }
        }
    }

    /// <summary>
    /// Every float and the state are constants; only the identity, name, email and the integer
    /// argument vary, all taken from the same incremented id.
    /// </summary>
    private VeiculoTeste CreateVeiculo() =>
        new VeiculoTeste(
            new IdentidadeVeiculoTeste(++id),
            $"Veiculo {id}",
            $"email_{id}@email.com",
            id,
            1f, 2f, 3f, 4f, 5f, 6f, 7f, 8f, 9f, 10f,
            11f, 12f, 13f, 14f, 15f, 16f, 17f, 18f, 19f, 20f,
            21f, 22f, 23f, 24f, 25f, 26f, 27f, 28f, 29f, 30f,
            "SP");

    private Pessoa CreatePessoa() =>
        new Pessoa(new IdentidadePessoa(++id), $"Pessoa {id}", $"email_{id}@email.com", id, "SP");
}
