/*
 * Command handler that registers a person. It first asks the device authentication service whether
 * the requester is allowed and turns the result into an AvisosPessoa code. Only after
 * authorization succeeds does it build the domain Pessoa from the message, store it in the
 * Solribex repository and publish an OperadorCadastrado event. It returns Nenhum on success.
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
    using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoPessoa;
    using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoPessoa;
    using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
    using Solribex.Infraestrutura.APPBenchmark.Mensagens.Pessoas;
    using Solribex.Infraestrutura.APPBenchmark.Mensagens.Pessoas.Eventos;
    using Solribex.Maquina.CasosDeUso.Servicos;
    using Solribex.Maquina.CasosDeUso.Servicos.Autencicacao;

    internal sealed class CadastrandoPessoa : CommandHandler<CadastrarPessoa, AvisosPessoa>
    {
        private readonly ServicoAutenticacaoDispositivo servicoAutenticacao;
        private readonly RepositorioPessoaSolribex repositorioPessoaSolribex;

        public CadastrandoPessoa(
            ServicoAutenticacaoDispositivo servicoAutenticacao,
            RepositorioPessoaSolribex repositorioPessoaSolribex
            )
        {
            this.servicoAutenticacao = servicoAutenticacao;
            this.repositorioPessoaSolribex = repositorioPessoaSolribex;
        }

        /// <summary>
        /// Authorization is awaited before anything else, so a rejected or failed check returns
        /// early and leaves no repository write and no event.
        /// </summary>
        public async Task<AvisosPessoa> Handle(CadastrarPessoa request, EventPublisher eventPublisher, CancellationToken cancellationToken)
        {
            var autorizacao = await this.servicoAutenticacao.AutorizacaoDispositivo(request.Solicitante, cancellationToken).WithSync();
            // When TryGetValue succeeds, only its boolean decides the outcome. When it fails, the
            // flags are tested in order: unknown or not-found requester, then service not
            // authorized, then anything else as a communication error. If both the unknown flag
            // and the not-authorized flag are set, the result is SolicitanteDesconhecido.
            if (autorizacao.TryGetValue(out var autorizado, out var avisoComunicacao) == true)
            {
                if (autorizado == false) return AvisosPessoa.SolicitanteNaoPermitido;
            }
            else if (avisoComunicacao.HasFlag(AvisosServico.SolicitanteDesconhecido) ||
                     avisoComunicacao.HasFlag(AvisosServico.SolicitanteNaoEncontrado))
                return AvisosPessoa.SolicitanteDesconhecido;
            else if(avisoComunicacao.HasFlag(AvisosServico.ServicoNaoAutorizado))
                return AvisosPessoa.SolicitanteNaoPermitido;
            else
                return AvisosPessoa.ErroComunicacao;

            var avisos = AvisosPessoa.Nenhum;

            var solicitante = request.Solicitante.CriarModelo();

            var pessoa = new Pessoa(
                request.PessoaMsg.Identidade.CriarModelo(),
                request.PessoaMsg.Nome,
                request.PessoaMsg.Email,
                request.PessoaMsg.Idade,
                request.PessoaMsg.Estado);

            // The event is published only after Adicionar completes, so an exception during
            // storage means no OperadorCadastrado is raised.
            await this.repositorioPessoaSolribex.Adicionar(pessoa).WithSync();
            // The event carries the incoming message, not a message rebuilt from the stored
            // Pessoa.
            var evento = new OperadorCadastrado(request.PessoaMsg);
            eventPublisher.Publish(evento);
            return avisos;
        }
    }
}
