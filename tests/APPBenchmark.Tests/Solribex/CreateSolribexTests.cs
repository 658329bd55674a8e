/*
 * Runs CreateSolribex's bus benchmarks and reads its private fields to check that each sent item
 * is stored and counted once by its handlers. A command from an unknown device must be refused
 * with nothing stored or counted. After Dispose, the bus still stores but the counter no longer
 * moves. Field looks up static as well as instance private fields. Cleanup and FixedFiles.Clean
 * run in finally because the class has no Dispose of its own.
 */
using System.Reflection;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Solribex;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoVeiculo;
using Solribex.Infraestrutura.APPBenchmark.Mensagens.Pessoas;
using Solribex.Infraestrutura.APPBenchmark.Mensagens.Pessoas.Dados;

using APPBenchmark.Tests.Jobs;

namespace APPBenchmark.Tests.Solribex;

/// <summary>
/// CreateSolribex through its own class. BenchmarckContainerBuilder puts the database at one fixed
/// path under ApplicationData, so the tests that build it share this collection and run one at a time.
/// </summary>
[Collection(FixedFiles.Name)]
public class CreateSolribexTests
{
    private static object Field(CreateSolribex job, string name) =>
        typeof(CreateSolribex).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)!.GetValue(job)!;

    [Fact]
    public async Task BusStoresEachItemAndNotifiesTheRegisteredHandlersOnce()
    {
        var job = new CreateSolribex { Lenght = 3 };
        job.Setup();
        try
        {
            var pessoas = (RepositorioPessoaSolribex)Field(job, "repositorioPessoa");
            var veiculos = (RepositorioVeiculoTesteSolribex)Field(job, "repositorioVeiculoTeste");
            var bus = (Bus)Field(job, "bus");
            // Takes the counter before sending, so the checks below are relative to whatever Setup
            // left in it.
            var cont = (int)Field(job, "cont");
            await job.PessoaBus();
            // Three people stored and the counter up by three: one notification per item.
            Assert.Equal((3, cont + 3), (await pessoas.Contar(), (int)Field(job, "cont")));
            await job.VeiculoBus();
            // The vehicles add three more to the same counter.
            Assert.Equal((3, cont + 6), (await veiculos.Contar(), (int)Field(job, "cont")));

            // An unknown device identity with a new person identity.
            var desconhecido = new CadastrarPessoa(new IdentidadeDispositivo("desconhecido"), new PessoaMsg(new IdentidadePessoa(100001), "X", "x@x", 1, "SP"));
            Assert.Equal(AvisosPessoa.SolicitanteDesconhecido, await bus.Send(desconhecido));
            // The refused command neither stored nor counted anything.
            Assert.Equal((3, cont + 6), (await pessoas.Contar(), (int)Field(job, "cont")));

            // Disposing the job unregisters its handlers: the bus still stores, but they hear nothing.
            job.Dispose();
            // A command from IdentidadeDispositivo.Servidor is accepted and answers Nenhum.
            Assert.Equal(AvisosPessoa.Nenhum, await bus.Send(new CadastrarPessoa(IdentidadeDispositivo.Servidor, new PessoaMsg(new IdentidadePessoa(100002), "Y", "y@y", 1, "SP"))));
            // The fourth person is stored, but the counter stays at its previous value.
            Assert.Equal((4, cont + 6), (await pessoas.Contar(), (int)Field(job, "cont")));
        }
        finally
        {
            job.Cleanup();
            FixedFiles.Clean();
        }
    }
}
