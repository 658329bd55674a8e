// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Infraestrutura.Dependency;
using Solribex.Maquina.CasosDeUso.Servicos.Autencicacao;

namespace Solribex.Maquina.CasosDeUso.Cliente.Infraestrutura.DependencyInversion;

/// <summary>
/// Registers what the use cases run on: the Bus that sends commands to them, and the
/// ServicoAutenticacaoDispositivo they check the requesting device with (it takes the
/// ServicoNumeroSerieDispositivo the program registers). The flag the program passes (false) has
/// no meaning known from the callers; nothing here uses it.
/// </summary>
public sealed class MaquinaEletronicaCasosDeUsoClienteContainerBuilder : ImmutableContainerBuilder
{
    public MaquinaEletronicaCasosDeUsoClienteContainerBuilder(bool valor)
        : base([CreateSingleton<Bus>(), CreateSingleton<ServicoAutenticacaoDispositivo>()])
    {
    }
}
