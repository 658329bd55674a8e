/*
 * Benchmarks adding VeiculoTeste entities through four LiteDB repository types, calling each
 * repository once per entity, plus two variants that add all entities inside one unit of work and
 * commit once. GlobalSetup resolves the database, repositories and unit-of-work factory from a
 * container. GlobalCleanup drops the collections, disposes the database and deletes
 * LiteRepositorio.db and LiteRepositorio-log.db if they are present.
 */
using BenchmarkDotNet.Attributes;
using BenchmarkDotNet.Jobs;

using LiteDB;

using Solribex.Framework.Aplicacao;
using Solribex.Framework.Infraestrutura.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoVeiculo;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using Solribex.Infraestrutura.APPBenchmark.Benchmark;
using System.IO;
using Solribex.Infraestrutura.Collections.Transaction;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite;

namespace Solribex.Infraestrutura.APPBenchmark.BenchmarkMobile.Lite
{
    [Config(typeof(Config))]
    public class CreateLiteMobileFast : BenchmarkBase
    {

        /// <summary>
        /// The counter is static and never reset, so under the in-process toolchain Ids keep
        /// climbing across methods, parameter values and iterations. CriarVeiculo pre-increments
        /// it, so the first Id is 1.
        /// </summary>
        static int id = 0;

        [Params(1, 100)]
        public int Lenght { get; set; }

        RepositorioVeiculoLite repositorioVeiculoLite;

        RepositorioVeiculoLiteSolribex repositorioVeiculoSolribex;

        RepositorioVeiculoLitePack repositorioVeiculoPack;

        RepositorioVeiculoLiteProto repositorioVeiculoProto;

        LiteDatabase liteDb;

        LiteUnitOfWorkFactory liteUoW;

        private sealed class Config : BenchmarkDotNet.Configs.ManualConfig
        {
            public Config()
            {
                // The Trend ratio style prints ratios against the baseline as times faster or
                // slower.
                SummaryStyle = BenchmarkDotNet.Reports.SummaryStyle.Default.WithRatioStyle(BenchmarkDotNet.Columns.RatioStyle.Trend);


                // Benchmarks run inside the host process with a three-minute timeout. One warmup
                // and two measured iterations keep runs short at the cost of precision.
                AddJob(BenchmarkDotNet.Jobs.Job.Default
                    .WithToolchain(
                        new BenchmarkDotNet.Toolchains.InProcess.Emit.InProcessEmitToolchain(
                            timeout: TimeSpan.FromMinutes(3), logOutput: true
                        ))
                    .WithWarmupCount(1)
                    .WithIterationCount(2)
                );

                // The summary lists benchmarks fastest to slowest, while methods otherwise keep
                // their declaration order.
                WithOrderer(new BenchmarkDotNet.Order.DefaultOrderer(BenchmarkDotNet.Order.SummaryOrderPolicy.FastestToSlowest, BenchmarkDotNet.Order.MethodOrderPolicy.Declared, BenchmarkDotNet.Order.JobOrderPolicy.Default));

            }
        }

        [GlobalSetup]
        public void Setup()
        {
            // Everything is resolved once here, so every invocation reuses the same database and
            // repository instances.
            Container container = new BenchmarckContainerBuilder(true).Build();

            liteDb = container.Resolve<LiteDatabase>();
            repositorioVeiculoLite = container.Resolve<RepositorioVeiculoLite>();
            repositorioVeiculoSolribex = container.Resolve<RepositorioVeiculoLiteSolribex>();
            repositorioVeiculoPack = container.Resolve<RepositorioVeiculoLitePack>();
            repositorioVeiculoProto = container.Resolve<RepositorioVeiculoLiteProto>();
            liteUoW = container.Resolve<LiteUnitOfWorkFactory>();

        }

        [GlobalCleanup]
        public void Cleanup()
        {
            // Collections are dropped while the database is still open, before Dispose is called.
            foreach (var collection in liteDb.GetCollectionNames())
                liteDb.DropCollection(collection);

            liteDb.Dispose();

            string banco = "LiteRepositorio.db";
            if (System.IO.File.Exists(banco))
                System.IO.File.Delete(banco);

            // LiteRepositorio.db becomes LiteRepositorio-log.db, the second file removed.
            banco = banco.Replace(".db", "-log.db", StringComparison.InvariantCulture);
            if (System.IO.File.Exists(banco))
                System.IO.File.Delete(banco);
        }
      
        /// <summary>
        /// This is the baseline of the ratio column. Each invocation adds Lenght entities without
        /// passing a unit of work.
        /// </summary>
        [Benchmark(Baseline = true)]
        public void VeiculoLite()
        {
            for (int i = 0; i < Lenght; i++)
                repositorioVeiculoLite.Adicionar(CriarVeiculo());
        }

        [Benchmark]
        public void VeiculoSolribex()
        {
            for (int i = 0; i < Lenght; i++)
                repositorioVeiculoSolribex.Adicionar(CriarVeiculo());
        }

        [Benchmark]
        public void VeiculoPack()
        {
            for (int i = 0; i < Lenght; i++)
                repositorioVeiculoPack.Adicionar(CriarVeiculo());
        }

        [Benchmark]
        public void VeiculoProto()
        {
            for (int i = 0; i < Lenght; i++)
                repositorioVeiculoProto.Adicionar(CriarVeiculo());
        }

        /// <summary>
        /// One unit of work spans all Lenght adds, each receiving its Context, followed by a single
        /// Commit. The using disposes it even if an add throws first.
        /// </summary>
        [Benchmark]
        public async Task VeiculoPackOne()
        {
            using UnitOfWork unitOfWork = liteUoW.Create();

            await unitOfWork.Begin().WithSync();
            for (int i = 0; i < Lenght; i++)
                await repositorioVeiculoPack.Adicionar(CriarVeiculo(), unitOfWork.Context).WithSync();
            unitOfWork.Commit();

        }

        [Benchmark]
        public async Task VeiculoProtoOne()
        {
            using UnitOfWork unitOfWork = liteUoW.Create();

            await unitOfWork.Begin().WithSync();
            for (int i = 0; i < Lenght; i++)
                await repositorioVeiculoProto.Adicionar(CriarVeiculo(), unitOfWork.Context).WithSync();
            unitOfWork.Commit();

        }

        private VeiculoTeste CriarVeiculo() => new 
        (
            new IdentidadeVeiculoTeste(++id),
            $"V{id}",
            $"e{id}@t.com",
            id,
            1, 2, 3, 4, 5,
            6, 7, 8, 9, 10,
            11, 12, 13, 14, 15,
            16, 17, 18, 19, 20,
            21, 22, 23, 24, 25,
            26, 27, 28, 29, 30,
            "SP"
        );
    }
}
