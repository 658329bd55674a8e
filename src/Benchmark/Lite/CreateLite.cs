/*
 * Benchmarks how long it takes to insert person and vehicle records through one repository for
 * people and eight vehicle repository variants over LiteDB, for each batch size in Lenght. Setup
 * builds a container once per case and resolves the database, the repositories and a unit-of-work
 * factory into fields that the benchmarks then share. Each variant runs in three modes: without a
 * unit of work, with one unit of work around the whole batch (the "One" methods), and with a new
 * unit of work for every record (the "Transaction" methods). All records take their ids from one
 * static counter, so ids keep growing across benchmarks and iterations. Cleanup drops every
 * collection, disposes the database and deletes its data and log files.
 */
using BenchmarkDotNet.Attributes;
using BenchmarkDotNet.Configs;
using BenchmarkDotNet.Reports;
using LiteDB;
using System;
using System.IO;
using System.Threading.Tasks;
using Solribex.Framework.Infraestrutura.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoVeiculo;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Lite;

/// <summary>
/// The nested Config applies the trend ratio style, so each method is reported relative to the
/// VeiculoLite baseline.
/// </summary>
[Config(typeof(Config))]
public class CreateLite : BenchmarkBase
{
    /// <summary>
    /// Shared by CriarVeiculo and CriarPessoa and pre-incremented before use, so the first record
    /// gets 1. Nothing here resets it, so it keeps counting for as long as the type is loaded.
    /// </summary>
    static int id;

    /// <summary>
    /// Filled once in Setup; each benchmark method uses only one of these repositories, so the
    /// variants differ only in which one they call.
    /// </summary>
    RepositorioPessoaLite repositorioPessoa;
    RepositorioVeiculoLite repositorioVeiculoLite;
    RepositorioVeiculoLiteJson repositorioVeiculoJson;
    RepositorioVeiculoLiteSolribex repositorioVeiculoSolribex;
    RepositorioVeiculoLiteMemory repositorioVeiculoMemory;
    RepositorioVeiculoLitePack repositorioVeiculoPack;
    RepositorioVeiculoLitePackTypeless repositorioVeiculoPackTypeless;
    RepositorioVeiculoLiteProto repositorioVeiculoProto;
    RepositorioVeiculoLiteProtoSolribex repositorioVeiculoProtoSolribex;
    /// <summary>
    /// Kept only so that Cleanup can drop the collections and dispose the database.
    /// </summary>
    LiteDatabase liteDb;

    /// <summary>
    /// Creates the units of work whose Context is passed to the Adicionar overload in the "One" and
    /// "Transaction" benchmarks.
    /// </summary>
    private global::Solribex.Infraestrutura.Collections.Transaction.LiteUnitOfWorkFactory liteUoW;

    sealed class Config : ManualConfig
    {
        public Config()
        {
            // With the Trend style the ratio column shows each method as times faster or slower
            // than the baseline instead of a bare number.
            SummaryStyle = SummaryStyle.Default.WithRatioStyle(BenchmarkDotNet.Columns.RatioStyle.Trend);
        }
    }

    /// <summary>
    /// Each benchmark runs once per value. The value is how many records one invocation inserts, so
    /// at 1000 a single call creates 1000 ids.
    /// </summary>
    [Params(1, 10, 50, 100, 200, 500, 1000)]
    public int Lenght { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        // IsMobile comes from BenchmarkBase and is passed to the container builder.
        Container c = new BenchmarckContainerBuilder(IsMobile).Build();

        liteDb = c.Resolve<LiteDatabase>();

        repositorioPessoa = c.Resolve<RepositorioPessoaLite>();
        repositorioVeiculoLite = c.Resolve<RepositorioVeiculoLite>();
        repositorioVeiculoJson = c.Resolve<RepositorioVeiculoLiteJson>();
        repositorioVeiculoSolribex = c.Resolve<RepositorioVeiculoLiteSolribex>();
        repositorioVeiculoMemory = c.Resolve<RepositorioVeiculoLiteMemory>();
        repositorioVeiculoPack = c.Resolve<RepositorioVeiculoLitePack>();
        repositorioVeiculoPackTypeless = c.Resolve<RepositorioVeiculoLitePackTypeless>();
        repositorioVeiculoProto = c.Resolve<RepositorioVeiculoLiteProto>();
        repositorioVeiculoProtoSolribex = c.Resolve<RepositorioVeiculoLiteProtoSolribex>();
        liteUoW = c.Resolve<global::Solribex.Infraestrutura.Collections.Transaction.LiteUnitOfWorkFactory>();
    }

    [GlobalCleanup]
    public void Cleanup()
    {
        // Drops the collections before disposing the database, while it is still open.
        foreach (var col in liteDb.GetCollectionNames())
            liteDb.DropCollection(col);

        // Disposing first closes the database file, so the File.Delete calls below work on a file
        // that is no longer open.
        liteDb.Dispose();
        // The relative path is resolved against the working directory; Exists guards against a
        // file that is not there.
        string arquivo = "LiteRepositorio.db";
        if (File.Exists(arquivo))
            File.Delete(arquivo);
        // Turns "LiteRepositorio.db" into "LiteRepositorio-log.db" so that the companion file is
        // removed as well.
        arquivo = arquivo.Replace(".db", "-log.db", StringComparison.InvariantCulture);
        if (File.Exists(arquivo))
            File.Delete(arquivo);
    }

    /// <summary>
    /// Inserts people through the overload that takes no unit-of-work context, awaiting each call
    /// before the next one starts.
    /// </summary>
    [Benchmark]
    public async Task PessoaLite()
    {
        for (int i = 0; i < Lenght; i++)
        {
            Pessoa pessoa = CriarPessoa();
            await repositorioPessoa.Adicionar(pessoa).WithSync();
        }
    }

    /// <summary>
    /// The reference row for the ratio column. It calls Adicionar synchronously with no context.
    /// </summary>
    [Benchmark(Baseline = true)]
    public void VeiculoLite()
    {
        for (int i = 0; i < Lenght; i++)
        {
            VeiculoTeste veiculo = CriarVeiculo();
            repositorioVeiculoLite.Adicionar(veiculo);
        }
    }

    /// <summary>
    /// Awaits each insert in turn, like PessoaLite.
    /// </summary>
    [Benchmark]
    public async Task VeiculoJson()
    {
        for (int i = 0; i < Lenght; i++)
        {
            VeiculoTeste veiculo = CriarVeiculo();
            await repositorioVeiculoJson.Adicionar(veiculo).WithSync();
        }
    }

    /// <summary>
    /// This and the following synchronous vehicle benchmarks follow the same pattern as VeiculoLite
    /// and differ only in the repository used.
    /// </summary>
    [Benchmark]
    public void VeiculoSolribex()
    {
        for (int i = 0; i < Lenght; i++)
        {
            VeiculoTeste veiculo = CriarVeiculo();
            repositorioVeiculoSolribex.Adicionar(veiculo);
        }
    }

    [Benchmark]
    public void VeiculoPack()
    {
        for (int i = 0; i < Lenght; i++)
        {
            VeiculoTeste veiculo = CriarVeiculo();
            repositorioVeiculoPack.Adicionar(veiculo);
        }
    }

    [Benchmark]
    public void VeiculoPackTypeless()
    {
        for (int i = 0; i < Lenght; i++)
        {
            VeiculoTeste veiculo = CriarVeiculo();
            repositorioVeiculoPackTypeless.Adicionar(veiculo);
        }
    }

    [Benchmark]
    public void VeiculoProto()
    {
        for (int i = 0; i < Lenght; i++)
        {
            VeiculoTeste veiculo = CriarVeiculo();
            repositorioVeiculoProto.Adicionar(veiculo);
        }
    }

    [Benchmark]
    public void VeiculoProtoSolribex()
    {
        for (int i = 0; i < Lenght; i++)
        {
            VeiculoTeste veiculo = CriarVeiculo();
            repositorioVeiculoProtoSolribex.Adicionar(veiculo);
        }
    }

    /// <summary>
    /// Same loop as the other synchronous variants, using the Memory repository.
    /// </summary>
    [Benchmark]
    public void VeiculoMemory()
    {
        for (int i = 0; i < Lenght; i++)
        {
            VeiculoTeste veiculo = CriarVeiculo();
            repositorioVeiculoMemory.Adicionar(veiculo);
        }
    }



    /// <summary>
    /// Opens one unit of work, begins it once before the loop, passes its Context to every insert
    /// and commits once after the loop. The using declaration disposes it when the method ends,
    /// including when an insert throws and Commit is never reached.
    /// </summary>
    [Benchmark]
    public async Task PessoaLiteOne()
    {
        using var unitOfWork = liteUoW.Create();
        await unitOfWork.Begin().WithSync();
        for (int i = 0; i < Lenght; i++)
        {
            Pessoa pessoa = CriarPessoa();
            await repositorioPessoa.Adicionar(pessoa, unitOfWork.Context).WithSync();
        }
        // Runs only after all Lenght inserts have completed.
        unitOfWork.Commit();
    }

    /// <summary>
    /// Same single-unit-of-work pattern as PessoaLiteOne, with the LiteDB vehicle repository.
    /// </summary>
    [Benchmark]
    public async Task VeiculoLiteOne()
    {
        using var unitOfWork = liteUoW.Create();
        await unitOfWork.Begin().WithSync();
        for (int i = 0; i < Lenght; i++)
        {
            VeiculoTeste veiculo = CriarVeiculo();
            await repositorioVeiculoLite.Adicionar(veiculo, unitOfWork.Context).WithSync();
        }
        unitOfWork.Commit();
    }

    [Benchmark]
    public async Task VeiculoJsonOne()
    {
        using var unitOfWork = liteUoW.Create();
        await unitOfWork.Begin().WithSync();
        for (int i = 0; i < Lenght; i++)
        {
            VeiculoTeste veiculo = CriarVeiculo();
            await repositorioVeiculoJson.Adicionar(veiculo, unitOfWork.Context).WithSync();
        }
        unitOfWork.Commit();
    }

    /// <summary>
    /// Like the other "One" methods, this one differs only in the repository, so each can be
    /// compared directly with its per-record "Transaction" counterpart.
    /// </summary>
    [Benchmark]
    public async Task VeiculoSolribexOne()
    {
        using var unitOfWork = liteUoW.Create();
        await unitOfWork.Begin().WithSync();
        for (int i = 0; i < Lenght; i++)
        {
            VeiculoTeste veiculo = CriarVeiculo();
            await repositorioVeiculoSolribex.Adicionar(veiculo, unitOfWork.Context).WithSync();
        }
        unitOfWork.Commit();
    }

    [Benchmark]
    public async Task VeiculoPackOne()
    {
        using var unitOfWork = liteUoW.Create();
        await unitOfWork.Begin().WithSync();
        for (int i = 0; i < Lenght; i++)
        {
            VeiculoTeste veiculo = CriarVeiculo();
            await repositorioVeiculoPack.Adicionar(veiculo, unitOfWork.Context).WithSync();
        }
        unitOfWork.Commit();
    }

    [Benchmark]
    public async Task VeiculoPackTypelessOne()
    {
        using var unitOfWork = liteUoW.Create();
        await unitOfWork.Begin().WithSync();
        for (int i = 0; i < Lenght; i++)
        {
            VeiculoTeste veiculo = CriarVeiculo();
            await repositorioVeiculoPackTypeless.Adicionar(veiculo, unitOfWork.Context).WithSync();
        }
        unitOfWork.Commit();
    }

    [Benchmark]
    public async Task VeiculoProtoOne()
    {
        using var unitOfWork = liteUoW.Create();
        await unitOfWork.Begin().WithSync();
        for (int i = 0; i < Lenght; i++)
        {
            VeiculoTeste veiculo = CriarVeiculo();
            await repositorioVeiculoProto.Adicionar(veiculo, unitOfWork.Context).WithSync();
        }
        unitOfWork.Commit();
    }

    [Benchmark]
    public async Task VeiculoProtoSolribexOne()
    {
        using var unitOfWork = liteUoW.Create();
        await unitOfWork.Begin().WithSync();
        for (int i = 0; i < Lenght; i++)
        {
            VeiculoTeste veiculo = CriarVeiculo();
            await repositorioVeiculoProtoSolribex.Adicionar(veiculo, unitOfWork.Context).WithSync();
        }
        unitOfWork.Commit();
    }

    /// <summary>
    /// Last of the "One" variants, using the Memory repository.
    /// </summary>
    [Benchmark]
    public async Task VeiculoMemoryOne()
    {
        using var unitOfWork = liteUoW.Create();
        await unitOfWork.Begin().WithSync();
        for (int i = 0; i < Lenght; i++)
        {
            VeiculoTeste veiculo = CriarVeiculo();
            await repositorioVeiculoMemory.Adicionar(veiculo, unitOfWork.Context).WithSync();
        }
        unitOfWork.Commit();
    }


    /// <summary>
    /// Creates, begins, uses and commits a new unit of work for each record. The using declaration
    /// is scoped to the loop body, so each unit of work is disposed at the end of its iteration,
    /// after Commit.
    /// </summary>
    [Benchmark]
    public async Task PessoaLiteTransaction()
    {
        for (int i = 0; i < Lenght; i++)
        {
            using var unitOfWork = liteUoW.Create();
            await unitOfWork.Begin().WithSync();
            Pessoa pessoa = CriarPessoa();
            await repositorioPessoa.Adicionar(pessoa, unitOfWork.Context).WithSync();
            unitOfWork.Commit();
        }
    }

    /// <summary>
    /// Same per-record pattern as PessoaLiteTransaction, with the LiteDB vehicle repository.
    /// </summary>
    [Benchmark]
    public async Task VeiculoLiteTransaction()
    {
        for (int i = 0; i < Lenght; i++)
        {
            using var unitOfWork = liteUoW.Create();
            await unitOfWork.Begin().WithSync();
            VeiculoTeste veiculo = CriarVeiculo();
            await repositorioVeiculoLite.Adicionar(veiculo, unitOfWork.Context).WithSync();
            unitOfWork.Commit();
        }
    }

    [Benchmark]
    public async Task VeiculoJsonTransaction()
    {
        for (int i = 0; i < Lenght; i++)
        {
            using var unitOfWork = liteUoW.Create();
            await unitOfWork.Begin().WithSync();
            VeiculoTeste veiculo = CriarVeiculo();
            await repositorioVeiculoJson.Adicionar(veiculo, unitOfWork.Context).WithSync();
            unitOfWork.Commit();
        }
    }

    [Benchmark]
    public async Task VeiculoSolribexTransaction()
    {
        for (int i = 0; i < Lenght; i++)
        {
            using var unitOfWork = liteUoW.Create();
            await unitOfWork.Begin().WithSync();
            VeiculoTeste veiculo = CriarVeiculo();
            await repositorioVeiculoSolribex.Adicionar(veiculo, unitOfWork.Context).WithSync();
            unitOfWork.Commit();
        }
    }

    [Benchmark]
    public async Task VeiculoPackTransaction()
    {
        for (int i = 0; i < Lenght; i++)
        {
            using var unitOfWork = liteUoW.Create();
            await unitOfWork.Begin().WithSync();
            VeiculoTeste veiculo = CriarVeiculo();
            await repositorioVeiculoPack.Adicionar(veiculo, unitOfWork.Context).WithSync();
            unitOfWork.Commit();
        }
    }

    [Benchmark]
    public async Task VeiculoPackTypelessTransaction()
    {
        for (int i = 0; i < Lenght; i++)
        {
            using var unitOfWork = liteUoW.Create();
            await unitOfWork.Begin().WithSync();
            VeiculoTeste veiculo = CriarVeiculo();
            await repositorioVeiculoPackTypeless.Adicionar(veiculo, unitOfWork.Context).WithSync();
            unitOfWork.Commit();
        }
    }

    [Benchmark]
    public async Task VeiculoProtoTransaction()
    {
        for (int i = 0; i < Lenght; i++)
        {
            using var unitOfWork = liteUoW.Create();
            await unitOfWork.Begin().WithSync();
            VeiculoTeste veiculo = CriarVeiculo();
            await repositorioVeiculoProto.Adicionar(veiculo, unitOfWork.Context).WithSync();
            unitOfWork.Commit();
        }
    }

    /// <summary>
    /// Per-record unit of work with the ProtoSolribex repository.
    /// </summary>
    [Benchmark]
    public async Task VeiculoProtoSolribexTransaction()
    {
        for (int i = 0; i < Lenght; i++)
        {
            using var unitOfWork = liteUoW.Create();
            await unitOfWork.Begin().WithSync();
            VeiculoTeste veiculo = CriarVeiculo();
            await repositorioVeiculoProtoSolribex.Adicionar(veiculo, unitOfWork.Context).WithSync();
            unitOfWork.Commit();
        }
    }

    /// <summary>
    /// Per-record unit of work with the Memory repository.
    /// </summary>
    [Benchmark]
    public async Task VeiculoMemoryTransaction()
    {
        for (int i = 0; i < Lenght; i++)
        {
            using var unitOfWork = liteUoW.Create();
            await unitOfWork.Begin().WithSync();
            VeiculoTeste veiculo = CriarVeiculo();
            await repositorioVeiculoMemory.Adicionar(veiculo, unitOfWork.Context).WithSync();
            unitOfWork.Commit();
        }
    }



    private VeiculoTeste CriarVeiculo() => new
    (
        new IdentidadeVeiculoTeste(++id),
          $"Veiculo {id}",
          $"email_{id}@email.com",
          id,
          1, 2, 3, 4, 5, 6, 7, 8, 9, 10,
          11, 12, 13, 14, 15, 16, 17, 18, 19, 20,
          21, 22, 23, 24, 25, 26, 27, 28, 29, 30,
          "SP"
    );

    /// <summary>
    /// Uses the same counter as CriarVeiculo, so person and vehicle ids come from one sequence and
    /// no two records created in the process share an id.
    /// </summary>
    private Pessoa CriarPessoa() => new
    (
        new IdentidadePessoa(++id),
          $"Pessoa {id}",
          $"email_{id}@email.com",
          id,
          "SP"
    );

}
