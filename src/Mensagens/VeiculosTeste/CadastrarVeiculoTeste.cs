/*
 * Carries a device's request to register a test vehicle, as a command with result type
 * AvisosVeiculoTeste, pairing the requesting device with vehicle data.
 */
using Solribex.Dominio.Mensagens.ModuloCapacidade;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados;
using Solribex.Validation;

namespace Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste;

[Serializable]
public sealed class CadastrarVeiculoTeste:RequisicaoDispositivo,Command<AvisosVeiculoTeste>
{
    public CadastrarVeiculoTeste(IdentidadeDispositivo solicitante,VeiculoTesteMsg veiculoTesteMsg):
                      base(solicitante)
    {
        Requires.NotNull(veiculoTesteMsg);
        VeiculoTesteMsg=veiculoTesteMsg;
    }

    /// <summary>
    /// The parameterless constructor fills VeiculoTesteMsg with an empty message, so the property
    /// is not null.
    /// </summary>
    private CadastrarVeiculoTeste()
    {
        VeiculoTesteMsg=new VeiculoTesteMsg();
    } 
    public VeiculoTesteMsg VeiculoTesteMsg { get; }
}
