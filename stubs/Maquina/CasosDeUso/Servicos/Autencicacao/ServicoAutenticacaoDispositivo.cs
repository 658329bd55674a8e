// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;

namespace Solribex.Maquina.CasosDeUso.Servicos.Autencicacao;

/// <summary>
/// Signs devices in: the devices it knows, the server and the device this program runs on (by the
/// serial number ServicoNumeroSerieDispositivo gives), are authorised; any other is answered
/// SolicitanteDesconhecido.
/// </summary>
public sealed class ServicoAutenticacaoDispositivo(ServicoNumeroSerieDispositivo servicoNumeroSerie)
{
    public Task<ResultadoServico<bool>> AutorizacaoDispositivo(IdentidadeDispositivo solicitante, CancellationToken ct) =>
        Task.FromResult(solicitante == IdentidadeDispositivo.Servidor || solicitante.NumeroSerie == servicoNumeroSerie.NumeroSerie
            ? ResultadoServico<bool>.Sucesso(true)
            : ResultadoServico<bool>.Falha(AvisosServico.SolicitanteDesconhecido));
}
