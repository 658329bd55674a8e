// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Maquina.CasosDeUso.Servicos;

namespace Solribex.Maquina.CasosDeUso.Infraestrutura.DependencyInversion;

/// <summary>
/// The device's serial number as given by hand rather than read from the device.
/// </summary>
public sealed class ServicoNumeroSerieDispositivoManual(string numeroSerie) : ServicoNumeroSerieDispositivo
{
    public string NumeroSerie { get; } = numeroSerie;
}
