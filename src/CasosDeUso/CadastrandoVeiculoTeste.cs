/*
 * Command handler that registers a test vehicle. It mirrors the person registration flow with a
 * much wider record. It checks the requester with the device authentication service and maps any
 * failure to an AvisosVeiculoTeste code. Only when authorized does it build the domain
 * VeiculoTeste from all message fields, add it to the Solribex vehicle repository and publish
 * VeiculoTesteCadastrado. The repository write and the event publication happen in that order, and
 * Nenhum is returned only after both have run.
 */
namespace Solribex.Infraestrutura.APPBenchmark.CasosDeUso
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Solribex.Dominio.CasosDeUso.ModuloCapacidade;
    using Solribex.Framework.Aplicacao.Messaging;
    using Solribex.Framework.Modelo;
    using Solribex.Framework.Modelo.Monitoring;
    using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoVeiculo;
    using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoVeiculo;
    using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
    using Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste;
    using Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Eventos;
    using Solribex.Maquina.CasosDeUso.Servicos;
    using Solribex.Maquina.CasosDeUso.Servicos.Autencicacao;

    /// <summary>
    /// Both dependencies come through the constructor and are kept for the handler's lifetime.
    /// </summary>
    internal sealed class CadastrandoVeiculoTeste : CommandHandler<CadastrarVeiculoTeste, AvisosVeiculoTeste>
    {
        private readonly ServicoAutenticacaoDispositivo servicoAutenticacao;
        private readonly RepositorioVeiculoTesteSolribex repositorioVeiculoTesteSolribex;

        public CadastrandoVeiculoTeste(
            ServicoAutenticacaoDispositivo servicoAutenticacao,
            RepositorioVeiculoTesteSolribex repositorioVeiculoTesteSolribex
            )
        {
            this.servicoAutenticacao = servicoAutenticacao;
            this.repositorioVeiculoTesteSolribex = repositorioVeiculoTesteSolribex;
        }

        public async Task<AvisosVeiculoTeste> Handle(CadastrarVeiculoTeste request, EventPublisher eventPublisher, CancellationToken cancellationToken)
        {
            // Every later step depends on this awaited check; a cancelled token or a failure here
            // stops the handler before the vehicle is built.
            var autorizacao = await this.servicoAutenticacao.AutorizacaoDispositivo(request.Solicitante, cancellationToken).WithSync();
            // A successful lookup with autorizado false returns SolicitanteNaoPermitido. A failed
            // lookup is classified by flag priority. For example, flags containing
            // SolicitanteNaoEncontrado and ServicoNaoAutorizado give SolicitanteDesconhecido,
            // because that test comes first. A flag set matching none of the three named flags
            // gives ErroComunicacao.
            if (autorizacao.TryGetValue(out var autorizado, out var avisoComunicacao) == true)
            {
                if (autorizado == false) return AvisosVeiculoTeste.SolicitanteNaoPermitido;
            }
            else if (avisoComunicacao.HasFlag(AvisosServico.SolicitanteDesconhecido) ||
                     avisoComunicacao.HasFlag(AvisosServico.SolicitanteNaoEncontrado))
                return AvisosVeiculoTeste.SolicitanteDesconhecido;
            else if (avisoComunicacao.HasFlag(AvisosServico.ServicoNaoAutorizado))
                return AvisosVeiculoTeste.SolicitanteNaoPermitido;
            else
                return AvisosVeiculoTeste.ErroComunicacao;

            // This value is never changed below, so a request that gets past authorization always
            // returns Nenhum unless an exception is thrown.
            var avisos = AvisosVeiculoTeste.Nenhum;

            var solicitante = request.Solicitante.CriarModelo();

            // Arguments are positional and follow the message's field order: identity, Nome,
            // Email, Idade, Dado1 through Dado30, then Estado. Reordering or adding constructor
            // parameters on VeiculoTeste must be matched here, since fields of the same type would
            // otherwise be silently swapped.
            var veiculo = new VeiculoTeste(
                request.VeiculoTesteMsg.Identidade.CriarModelo(),
                request.VeiculoTesteMsg.Nome,
                request.VeiculoTesteMsg.Email,
                request.VeiculoTesteMsg.Idade,
                request.VeiculoTesteMsg.Dado1,
                request.VeiculoTesteMsg.Dado2,
                request.VeiculoTesteMsg.Dado3,
                request.VeiculoTesteMsg.Dado4,
                request.VeiculoTesteMsg.Dado5,
                request.VeiculoTesteMsg.Dado6,
                request.VeiculoTesteMsg.Dado7,
                request.VeiculoTesteMsg.Dado8,
                request.VeiculoTesteMsg.Dado9,
                request.VeiculoTesteMsg.Dado10,
                request.VeiculoTesteMsg.Dado11,
                request.VeiculoTesteMsg.Dado12,
                request.VeiculoTesteMsg.Dado13,
                request.VeiculoTesteMsg.Dado14,
                request.VeiculoTesteMsg.Dado15,
                request.VeiculoTesteMsg.Dado16,
                request.VeiculoTesteMsg.Dado17,
                request.VeiculoTesteMsg.Dado18,
                request.VeiculoTesteMsg.Dado19,
                request.VeiculoTesteMsg.Dado20,
                request.VeiculoTesteMsg.Dado21,
                request.VeiculoTesteMsg.Dado22,
                request.VeiculoTesteMsg.Dado23,
                request.VeiculoTesteMsg.Dado24,
                request.VeiculoTesteMsg.Dado25,
                request.VeiculoTesteMsg.Dado26,
                request.VeiculoTesteMsg.Dado27,
                request.VeiculoTesteMsg.Dado28,
                request.VeiculoTesteMsg.Dado29,
                request.VeiculoTesteMsg.Dado30,
                request.VeiculoTesteMsg.Estado);

            // The repository write is awaited before publishing, so subscribers are only notified
            // once Adicionar has completed without throwing.
            await this.repositorioVeiculoTesteSolribex.Adicionar(veiculo).WithSync();
            // The event carries the original VeiculoTesteMsg from the request, not a projection of
            // the stored entity.
            var evento = new VeiculoTesteCadastrado(request.VeiculoTesteMsg);
            eventPublisher.Publish(evento);
            return avisos;
        }
    }
}
