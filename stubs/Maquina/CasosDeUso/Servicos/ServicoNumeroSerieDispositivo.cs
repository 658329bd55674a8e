// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex.Maquina.CasosDeUso.Servicos;

/// <summary>
/// Gives the serial number of the device this program runs on.
/// </summary>
public interface ServicoNumeroSerieDispositivo
{
    string NumeroSerie { get; }
}
