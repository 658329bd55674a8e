/*
 * Measures how long inserting Lenght VeiculoTeste aggregates takes through two repositories, the
 * Solribex one and the LiteDB JSON one. Each is timed under three patterns: no explicit unit of
 * work, one unit of work around the whole batch, and one Begin/Commit per item. Setup resolves
 * both repositories, their unit-of-work factories and the LiteDatabase from a single container and
 * creates their storage before any benchmark runs. Every benchmark draws vehicles from
 * CriarVeiculo, whose static counter keeps growing across invocations, so each call inserts new
 * identities. Cleanup then empties and disposes the LiteDB database and removes the database files
 * left on disk.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BenchmarkDotNet.Attributes;
using Solribex.Framework.Aplicacao;
using Solribex.Framework.Infraestrutura.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoVeiculo;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoVeiculo;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using Solribex.Infraestrutura.Collections.SerializerProvider;
using Solribex.Infraestrutura.Collections.Transaction;
using Transaction = Solribex.Infraestrutura.Collections.Transaction;
using AgregadoPessoa = Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using Solribex.Infraestrutura.Serialization.TransactionLogging;
using LiteDB;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark
{
    [MinColumn]
    [MaxColumn]
    [MeanColumn]
    [MedianColumn]
    [RankColumn]
    [MemoryDiagnoser()]
    public class Create : BenchmarkBase
    {
        /// <summary>
        /// Shared by every benchmark method and every invocation in the process, and
        /// pre-incremented before use, so the first vehicle gets identity 1 and later runs continue
        /// from where earlier ones stopped instead of restarting.
        /// </summary>
        private static int id;
        private RepositorioVeiculoTesteSolribex repositorioTesteSolribex;
        private RepositorioVeiculoLiteJson repositorioLiteJson;
        private UnitOfWorkFactory solribexUoW;
        private Transaction.LiteUnitOfWorkFactory liteUoW;
        private LiteDatabase liteDb;
        /// <summary>
        /// BenchmarkDotNet assigns 20 here before the benchmarks run, so each benchmark call
        /// inserts 20 vehicles.
        /// </summary>
        [Params(20)]
        public int Lenght { get; set; }

        [GlobalSetup]
        public void Setup()
        {
            // One container supplies every dependency, so the repositories and unit-of-work
            // factories share one configuration; IsMobile comes from BenchmarkBase.
            Container container = new BenchmarckContainerBuilder(IsMobile).Build();
            solribexUoW = container.Resolve<UnitOfWorkFactory>();
            repositorioTesteSolribex = container.Resolve<RepositorioVeiculoTesteSolribex>();
            // Blocking on structure creation here, once, keeps that work out of the timed methods.
            repositorioTesteSolribex.CriarEstrutura().GetAwaiter().GetResult();
            liteDb = container.Resolve<LiteDatabase>();
            liteUoW = container.Resolve<Transaction.LiteUnitOfWorkFactory>();
            repositorioLiteJson = container.Resolve<RepositorioVeiculoLiteJson>();
            repositorioLiteJson.CriarEstrutura().GetAwaiter().GetResult();
        }
        [GlobalCleanup]
        public void Cleanup()
        {
            // Every collection is dropped while the database is still open, before it is disposed
            // below.
            foreach (string colletion in liteDb.GetCollectionNames())
                liteDb.DropCollection(colletion);

            // The database is disposed before the files below are deleted.
            liteDb.Dispose();
            var arquivo = "LiteRepositorio.db";
            if (File.Exists(arquivo))
            {
                File.Delete(arquivo);
            }
            // Derives the companion log file name, e.g. LiteRepositorio.db becomes
            // LiteRepositorio-log.db.
            var arquivoLog = arquivo.Replace(".db", "-log.db", StringComparison.InvariantCulture);
            if (File.Exists(arquivoLog))
            {
                File.Delete(arquivoLog);
            }

            arquivo = "LiteRepositorioAsync.db";
            if (File.Exists(arquivo))
            {
                File.Delete(arquivo);
            }
            arquivoLog = arquivo.Replace(".db", "-log.db", StringComparison.InvariantCulture);
            if (File.Exists(arquivoLog))
            {
                File.Delete(arquivoLog);
            }

            // The Solribex store is removed along with its -shm and -wal companion files, each
            // deleted only if present.
            var arquivoTeste = "/Users/exampleuser/Library/Application Support/Benchmark/SolribexRepositorio.db";
            if (File.Exists(arquivoTeste))
            {
                File.Delete(arquivoTeste);
            }
            var arquivoTesteShm = arquivoTeste + "-shm";
            if (File.Exists(arquivoTesteShm))
            {
                File.Delete(arquivoTesteShm);
            }

            var arquivoTesteWal = arquivoTeste + "-wal";
            if (File.Exists(arquivoTesteWal))
            {
                File.Delete(arquivoTesteWal);
            }
        }

        [Benchmark]
        public void CriarSolribex()
        {
            // Uses the single-argument Adicionar overload, with no unit-of-work context.
            for (int i = 0; i < Lenght; i++)
            {
                VeiculoTeste veiculo = CriarVeiculo();
                repositorioTesteSolribex.Adicionar(veiculo);
            }
        }
        [Benchmark]
        public void CriarLite()
        {
            for (int i = 0; i < Lenght; i++)
            {
                VeiculoTeste veiculo = CriarVeiculo();
                repositorioLiteJson.Adicionar(veiculo);
            }
        }
        [Benchmark]
        public async Task CriarTransactionOneSolribex()
        {
            using UnitOfWork unitOfWork = solribexUoW.Create();
            // A single Begin before the loop and one Commit after it put all Lenght inserts in one
            // unit of work, each insert receiving its Context.
            await unitOfWork.Begin().NoSync();
            for (int i = 0; i < Lenght; i++)
            {
                VeiculoTeste veiculo = CriarVeiculo();
                await repositorioTesteSolribex.Adicionar(veiculo, unitOfWork.Context).NoSync();
            }
            unitOfWork.Commit();
        }

        [Benchmark]
        public async Task CriarTransactionOneLite()
        {
            // Same single-transaction pattern against the LiteDB factory, for direct comparison
            // with CriarTransactionOneSolribex.
            using var unitOfWork = liteUoW.Create();
            await unitOfWork.Begin().NoSync();
            for (int i = 0; i < Lenght; i++)
            {
                VeiculoTeste veiculo = CriarVeiculo();
                await repositorioLiteJson.Adicionar(veiculo, unitOfWork.Context).NoSync();
            }
            unitOfWork.Commit();
        }

        [Benchmark]
        public async Task CriarTransactionSolribex()
        {
            using UnitOfWork unitOfWork = solribexUoW.Create();
            // The same unit of work is begun and committed once per vehicle, so Lenght inserts
            // make Lenght separate transactions, 20 with the default parameter.
            for (int i = 0; i < Lenght; i++)
            {
                await unitOfWork.Begin().NoSync();
                VeiculoTeste veiculo = CriarVeiculo();
                await repositorioTesteSolribex.Adicionar(veiculo, unitOfWork.Context).NoSync();
                unitOfWork.Commit();
            }
        }
        [Benchmark]
        public async Task CriarTransactionLite()
        {
            using var unitOfWork = liteUoW.Create();
            // LiteDB counterpart of CriarTransactionSolribex: one unit of work reused for a Begin
            // and a Commit around every insert.
            for (int i = 0; i < Lenght; i++)
            {
                await unitOfWork.Begin().NoSync();
                VeiculoTeste veiculo = CriarVeiculo();
                await repositorioLiteJson.Adicionar(veiculo, unitOfWork.Context).NoSync();
                unitOfWork.Commit();
            }
        }
        private VeiculoTeste CriarVeiculo() => new(new IdentidadeVeiculoTeste(++id), $"Veiculo {id}", $"email_{id}@email.com", id, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, "SP");
        private AgregadoPessoa.Pessoa CriarPessoa() => new(new AgregadoPessoa.IdentidadePessoa(++id), $"Pessoa {id}", $"email_{id}@email.com", id, "SP");
    }
}
