// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Infraestrutura.Dependency;
using Solribex.Maquina.CasosDeUso.Servicos.Autencicacao;

namespace Solribex.Maquina.CasosDeUso.Cliente.Infraestrutura.DependencyInversion;

/// <summary>
/// Registers what the use cases run on: the Bus that sends commands to them, and the
/// ServicoAutenticacaoDispositivo they check the requesting device with (it takes the
/// ServicoNumeroSerieDispositivo the program registers).
/// </summary>
public sealed class MaquinaEletronicaCasosDeUsoClienteContainerBuilder(bool valor)
    : ImmutableContainerBuilder([CreateSingleton<Bus>(), CreateSingleton<ServicoAutenticacaoDispositivo>()])
{
    /// <summary>
    /// The flag the program passes (false); its meaning is not known from the callers and nothing here uses it.
    /// </summary>
    public bool Valor { get; } = valor;
}
