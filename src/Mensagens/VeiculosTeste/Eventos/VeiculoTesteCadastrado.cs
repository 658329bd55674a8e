/*
 * Event message announcing that a test vehicle was registered; the private parameterless
 * constructor supplies an empty VeiculoTesteMsg, so the property is not null.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados;

namespace Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Eventos;

[Serializable]
public sealed class VeiculoTesteCadastrado:EventMessage
{
    public VeiculoTesteCadastrado(VeiculoTesteMsg veiculoTesteMsg)
    {
        VeiculoTesteMsg=veiculoTesteMsg;
    }

    private VeiculoTesteCadastrado()
    {
        VeiculoTesteMsg=new VeiculoTesteMsg();
    }
    public VeiculoTesteMsg VeiculoTesteMsg { get; }
}
