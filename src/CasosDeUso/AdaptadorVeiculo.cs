/*
 * Extension methods that convert test-vehicle identities and test vehicles from the domain model
 * to message types. The identity conversion also runs in reverse through CriarModelo. Single-value
 * conversions check their argument with Requires.NotNull. Unlike the person adapter, there is no
 * page-result conversion here.
 */
namespace Solribex.Infraestrutura.APPBenchmark.CasosDeUso
{
    using System;
    using Solribex.Framework.Infraestrutura.DependencyInversion;
    using Solribex.Framework.Modelo.Consulta;
    using Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados;
    using Solribex.Validation;

    public static class AdaptadorVeiculo
    {
        /// <summary>
        /// Copies only Valor in each direction, so converting an identity to a message and back
        /// keeps the same value.
        /// </summary>
        public static IdentidadeVeiculoTeste CriarDado(this Modelo.AgregadoVeiculoTeste.IdentidadeVeiculoTeste modelo)
        {
            Requires.NotNull(modelo, nameof(modelo));
            return new IdentidadeVeiculoTeste(modelo.Valor);
        }
        public static Modelo.AgregadoVeiculoTeste.IdentidadeVeiculoTeste CriarModelo(this IdentidadeVeiculoTeste dado)
        {
            Requires.NotNull(dado, nameof(dado));
            return new Modelo.AgregadoVeiculoTeste.IdentidadeVeiculoTeste(dado.Valor);
        }
        public static ReadOnlyMemory<VeiculoTesteMsg> CriarDados(this ReadOnlyMemory<Modelo.AgregadoVeiculoTeste.VeiculoTeste> veiculos)
        {
            // Supplies the single-vehicle CriarDado as the converter for each element of the
            // memory block.
            return veiculos.ConvertAll(CriarDado);
        }

        public static VeiculoTesteMsg CriarDado(this Modelo.AgregadoVeiculoTeste.VeiculoTeste veiculo)
        {
            Requires.NotNull(veiculo, nameof(veiculo));

            // Copies the identity through its own conversion and every other field one to one:
            // Nome, Email, Idade, Dado1 to Dado30 and Estado. A field added to the model must also
            // be added here, or it is lost in the message.
            return new VeiculoTesteMsg
            {
                Identidade = veiculo.Identidade.CriarDado(),
                Nome = veiculo.Nome,
                Email = veiculo.Email,
                Idade = veiculo.Idade,
                Dado1 = veiculo.Dado1,
                Dado2 = veiculo.Dado2,
                Dado3 = veiculo.Dado3,
                Dado4 = veiculo.Dado4,
                Dado5 = veiculo.Dado5,
                Dado6 = veiculo.Dado6,
                Dado7 = veiculo.Dado7,
                Dado8 = veiculo.Dado8,
                Dado9 = veiculo.Dado9,
                Dado10 = veiculo.Dado10,
                Dado11 = veiculo.Dado11,
                Dado12 = veiculo.Dado12,
                Dado13= veiculo.Dado13,
                Dado14 = veiculo.Dado14,
                Dado15 = veiculo.Dado15,
                Dado16 = veiculo.Dado16,
                Dado17 = veiculo.Dado17,
                Dado18 = veiculo.Dado18,
                Dado19 = veiculo.Dado19,
                Dado20 = veiculo.Dado20,
                Dado21 = veiculo.Dado21,
                Dado22 = veiculo.Dado22,
                Dado23 = veiculo.Dado23,
                Dado24 = veiculo.Dado24,
                Dado25 = veiculo.Dado25,
                Dado26 = veiculo.Dado26,
                Dado27 = veiculo.Dado27,
                Dado28= veiculo.Dado28,
                Dado29 = veiculo.Dado29,
                Dado30 = veiculo.Dado30,
                Estado = veiculo.Estado,
            };
        }
    }
}
