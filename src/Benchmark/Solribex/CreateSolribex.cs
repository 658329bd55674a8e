/*
 * Compares ways of storing Pessoa and VeiculoTeste aggregates in the Solribex storage for batch
 * sizes from 1 to 1000. The ways are: sending registration commands through the Bus, calling the
 * repositories directly, wrapping a whole batch in one unit of work, and opening a fresh unit of
 * work per item. Setup resolves the repositories, unit-of-work factory, Bus and
 * SynchronizationContext from one container, creates storage for both aggregates and subscribes
 * two event handlers whose registrations are kept in a DisposableContainer. A static id counter
 * feeds all four factory methods, so people, vehicles and their message forms share one growing
 * identity sequence. Cleanup disposes the handler registrations and deletes the database files.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BenchmarkDotNet.Attributes;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Infraestrutura.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoVeiculo;
using Solribex.Infraestrutura.APPBenchmark.Mensagens.Pessoas;
using Solribex.Infraestrutura.APPBenchmark.Mensagens.Pessoas.Dados;
using Solribex.Infraestrutura.APPBenchmark.Mensagens.Pessoas.Eventos;
using Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste;
using Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados;
using Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Eventos;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using IdentidadeVeiculoTeste = Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste.IdentidadeVeiculoTeste;
using AgregadoPessoa = Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Solribex
{
    public class CreateSolribex : BenchmarkBase, IDisposable
    {
        /// <summary>
        /// Shared by the aggregate and message factories below; because all four pre-increment it,
        /// no two created objects receive the same number within a process.
        /// </summary>
        private static int id;
        /// <summary>
        /// Incremented by both event handlers each time their event is delivered to this class.
        /// </summary>
        private static int cont;
        private RepositorioVeiculoTesteSolribex repositorioVeiculoTeste;
        private RepositorioPessoaSolribex repositorioPessoa;
        private UnitOfWorkFactory unitOfWorkFactory;
        private Bus bus;
        private SynchronizationContext synchronizationContext;
        private DisposableContainer disposableContainer;

        /// <summary>
        /// BenchmarkDotNet runs every benchmark once for each of these values, so cost can be
        /// compared from a single item up to 1000.
        /// </summary>
        [Params( 1, 10, 50, 100, 200, 500, 1000)]
        public int Lenght { get; set; }


        /// <summary>
        /// Disposes the event handler registrations gathered in Setup; Cleanup makes the same call.
        /// </summary>
        public void Dispose()
        {
            disposableContainer?.Dispose();
        }
        [GlobalSetup]
        public void Setup()
        {
            Container container = new BenchmarckContainerBuilder(IsMobile).Build();
            repositorioPessoa = container.Resolve<RepositorioPessoaSolribex>();
            repositorioVeiculoTeste = container.Resolve<RepositorioVeiculoTesteSolribex>();
            unitOfWorkFactory = container.Resolve<UnitOfWorkFactory>();
            // Both structures are created synchronously during setup so that creation stays
            // outside the measured methods.
            repositorioVeiculoTeste.CriarEstrutura().GetAwaiter().GetResult();
            repositorioPessoa.CriarEstrutura().GetAwaiter().GetResult();
            bus = container.Resolve<Bus>();
            synchronizationContext = container.Resolve<SynchronizationContext>();
            // Each RegisterEventHandler result is added to this container so both registrations
            // are disposed together by Dispose or Cleanup.
            disposableContainer = new DisposableContainer();
            // The OperadorCadastrado handler counts directly, while the VeiculoTesteCadastrado
            // handler counts through the SynchronizationContext; see the two methods at the end.
            disposableContainer.Add(bus.RegisterEventHandler<OperadorCadastrado>(new TransientEventMessageHandler<OperadorCadastrado>(EventoStatusOperadorCadastrado)));
            disposableContainer.Add(bus.RegisterEventHandler<VeiculoTesteCadastrado>(new TransientEventMessageHandler<VeiculoTesteCadastrado>(EventoVeiculoTesteCadastrado)));
        }
        [GlobalCleanup]
        public void Cleanup()
        {
            disposableContainer?.Dispose();
            // Only the main LiteDB file is removed here; this class holds no LiteDatabase to drop
            // or dispose.
            var arquivo = "LiteRepositorio.db";
            if (File.Exists(arquivo))
            {
                File.Delete(arquivo);
            }
            // The Solribex database is deleted together with its -shm and -wal companions, each
            // only if it exists.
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
        public async Task VeiculoBus()
        {
            // Each vehicle is wrapped in a CadastrarVeiculoTeste command with the server device
            // identity and sent through the Bus, each send awaited before the next vehicle is
            // built.
            for (int i = 0; i < Lenght; i++)
            {
                VeiculoTesteMsg veiculo = CriarVeiculoMsg();
                await bus.Send(new CadastrarVeiculoTeste(IdentidadeDispositivo.Servidor, veiculo)).WithSync();
            }
        }
        /// <summary>
        /// BenchmarkDotNet reports the other methods as ratios against this one.
        /// </summary>
        [Benchmark(Baseline = true)]
        public async Task PessoaBus()
        {
            for (int i = 0; i < Lenght; i++)
            {
                PessoaMsg pessoa = CriarPessoaMsg();
                await bus.Send(new CadastrarPessoa(IdentidadeDispositivo.Servidor, pessoa)).WithSync();
            }
        }
        [Benchmark]
        public void CriarPessoaSolribex()
        {
            // Direct repository inserts with the single-argument overload and no unit of work,
            // giving a figure without Bus or transaction handling.
            for (int i = 0; i < Lenght; i++)
            {
                AgregadoPessoa.Pessoa pessoa = CriarPessoa();
                repositorioPessoa.Adicionar(pessoa);
            }
        }
        [Benchmark]
        public void CriarVeiculoSolribex()
        {
            for (int i = 0; i < Lenght; i++)
            {
                VeiculoTeste veiculo = CriarVeiculo();
                repositorioVeiculoTeste.Adicionar(veiculo);
            }
        }

        [Benchmark]
        public async Task CriarPessoaTransactionOne()
        {
            using UnitOfWork unitOfWork = this.unitOfWorkFactory.Create();
            // One Begin and one Commit enclose the whole loop, so all Lenght people share a single
            // unit of work, e.g. 500 inserts and one commit when Lenght is 500.
            await unitOfWork.Begin().NoSync();
            for (int i = 0; i < Lenght; i++)
            {
                AgregadoPessoa.Pessoa pessoa = CriarPessoa();
                await repositorioPessoa.Adicionar(pessoa, unitOfWork.Context).NoSync();
            }
            unitOfWork.Commit();
        }
        [Benchmark]
        public async Task CriarVeiculoTransactionOne()
        {
            using UnitOfWork unitOfWork = this.unitOfWorkFactory.Create();
            await unitOfWork.Begin().NoSync();
            for (int i = 0; i < Lenght; i++)
            {
                VeiculoTeste veiculo = CriarVeiculo();
                await repositorioVeiculoTeste.Adicionar(veiculo, unitOfWork.Context).NoSync();
            }
            unitOfWork.Commit();
        }

        [Benchmark]
        public async Task CriarPessoaTransaction()
        {
            // A new unit of work is created, begun, committed and disposed on every iteration,
            // since the using declaration ends with each loop pass; Lenght items therefore cost
            // Lenght full transactions.
            for (int i = 0; i < Lenght; i++)
            {
                using UnitOfWork unitOfWork = this.unitOfWorkFactory.Create();
                await unitOfWork.Begin().NoSync();
                AgregadoPessoa.Pessoa pessoa = CriarPessoa();
                await repositorioPessoa.Adicionar(pessoa, unitOfWork.Context).NoSync();
                unitOfWork.Commit();
            }
        }
        [Benchmark]
        public async Task CriarVeiculoTransaction()
        {
            // Vehicle counterpart of CriarPessoaTransaction, with one fresh unit of work per
            // inserted vehicle.
            for (int i = 0; i < Lenght; i++)
            {
                using UnitOfWork unitOfWork = this.unitOfWorkFactory.Create();
                await unitOfWork.Begin().NoSync();
                VeiculoTeste veiculo = CriarVeiculo();
                await repositorioVeiculoTeste.Adicionar(veiculo, unitOfWork.Context).NoSync();
                unitOfWork.Commit();
            }
        }
        private VeiculoTeste CriarVeiculo() => new(new IdentidadeVeiculoTeste(++id), $"Veiculo {id}", $"email_{id}@email.com", id, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, "SP");
        /// <summary>
        /// Shares the counter with CriarVeiculo, so alternating calls yield interleaved numbers
        /// such as vehicle 11 and person 12.
        /// </summary>
        private AgregadoPessoa.Pessoa CriarPessoa() => new(new AgregadoPessoa.IdentidadePessoa(++id), $"Pessoa {id}", $"email_{id}@email.com", id, "SP");

        /// <summary>
        /// Builds the message form of a person with the unqualified IdentidadePessoa, not the
        /// AgregadoPessoa identity used by CriarPessoa.
        /// </summary>
        private PessoaMsg CriarPessoaMsg() => new(new IdentidadePessoa(++id), $"Pessoa {id}", $"email_{id}@email.com", id, "SP");
        /// <summary>
        /// Object initializer assignments run in order, so Identidade increments id first and Nome,
        /// Email and Idade then read the new value; Dado1 to Dado30 hold 1 to 30 as in
        /// CriarVeiculo.
        /// </summary>
        private VeiculoTesteMsg CriarVeiculoMsg() => new()
        {
            Identidade = new(++id),
            Nome = $"Veiculo {id}",
            Email = $"email_{id}@email.com",
            Idade = id,
            Dado1 = 1,
            Dado2 = 2,
            Dado3 = 3,
            Dado4 = 4,
            Dado5 = 5,
            Dado6 = 6,
            Dado7 = 7,
            Dado8 = 8,
            Dado9 = 9,
            Dado10 = 10,
            Dado11 = 11,
            Dado12 = 12,
            Dado13 = 13,
            Dado14 = 14,
            Dado15 = 15,
            Dado16 = 16,
            Dado17 = 17,
            Dado18 = 18,
            Dado19 = 19,
            Dado20 = 20,
            Dado21 = 21,
            Dado22 = 22,
            Dado23 = 23,
            Dado24 = 24,
            Dado25 = 25,
            Dado26 = 26,
            Dado27 = 27,
            Dado28 = 28,
            Dado29 = 29,
            Dado30 = 30,
            Estado = "SP"
        };
        /// <summary>
        /// SynchronizationContext.Send runs the increment synchronously on the resolved context and
        /// returns when it finishes, after which the handler completes at once.
        /// </summary>
        private Task EventoVeiculoTesteCadastrado(VeiculoTesteCadastrado notification, CancellationToken cancellationToken)
        {
            synchronizationContext.Send((_) => cont++, null);
            return Task.CompletedTask;
        }
        /// <summary>
        /// Increments the counter on whatever thread delivers the event, without the context used
        /// for vehicles, and completes immediately.
        /// </summary>
        private Task EventoStatusOperadorCadastrado(OperadorCadastrado notification, CancellationToken cancellationToken)
        {
            cont++;
            return Task.CompletedTask;
        }
    }
}
