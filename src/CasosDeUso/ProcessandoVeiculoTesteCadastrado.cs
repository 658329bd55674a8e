/*
 * Handles VeiculoTesteCadastrado events by counting them. The increment is routed through the
 * injected SynchronizationContext.
 */
namespace Solribex.Infraestrutura.APPBenchmark.CasosDeUso
{
    using System.Threading.Tasks;
    using Solribex.Framework.Aplicacao.Messaging;
    using Solribex.Framework.Dominio.Evento;
    using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoVeiculo;
    using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
    using Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Eventos;
    using System.Threading;

    internal sealed class ProcessandoVeiculoTesteCadastrado : EventMessageHandler<VeiculoTesteCadastrado>
    {
        private readonly SynchronizationContext synchronizationContext;
        int cont = 0;

        public ProcessandoVeiculoTesteCadastrado(SynchronizationContext synchronizationContext)
        {
            this.synchronizationContext = synchronizationContext;
        }

        public Task Handle(VeiculoTesteCadastrado notification, CancellationToken cancellationToken)
        {
            // Send runs the delegate on the injected context and waits for it to finish, so the
            // count is updated before the completed task is returned.
            this.synchronizationContext.Send((c) => { this.cont++; }, null);

            return Task.CompletedTask;
        }
    }
}
