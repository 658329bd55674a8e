/*
 * Handles OperadorCadastrado events by counting them in an instance field and finishing
 * synchronously.
 */
namespace Solribex.Infraestrutura.APPBenchmark.CasosDeUso
{
    using System.Threading;
    using System.Threading.Tasks;
    using Solribex.Framework.Aplicacao.Messaging;
    using Solribex.Framework.Dominio.Evento;
    using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoPessoa;
    using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
    using Solribex.Infraestrutura.APPBenchmark.Mensagens.Pessoas.Eventos;

    internal sealed class ProcessandoPessoaCadastrada : EventMessageHandler<OperadorCadastrado>
    {
        /// <summary>
        /// Incremented once per handled event, directly on the calling thread.
        /// </summary>
        int cont = 0;
        
        public Task Handle(OperadorCadastrado notification, CancellationToken cancellationToken)
        {
            this.cont++;
            return Task.CompletedTask;
        }
    }
}
