/*
 * Checks the identity types of both model aggregates and of the message layer. Equality is by
 * value, null sorts below every value in the comparison operators, and comparing with an unrelated
 * type is refused. It also checks that Pessoa and VeiculoTeste refuse null text and report whether
 * a change actually altered a value. Veiculo builds a fully filled VeiculoTeste that
 * AdaptadorBancoTests also uses for its round trips.
 */
using System.Collections;
using Solribex.Framework.Modelo;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using PessoaMsgId = Solribex.Infraestrutura.APPBenchmark.Mensagens.Pessoas.Dados.IdentidadePessoa;
using VeiculoMsgId = Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados.IdentidadeVeiculoTeste;

namespace APPBenchmark.Tests.Modelo;

public class ModeloTests
{
    /// <summary>
    /// The fractional floats 1.5 and 30.25 are there so a round trip that lost the fraction would
    /// change Campos' values.
    /// </summary>
    internal static VeiculoTeste Veiculo(int id, string nome = "Carro") => new(new(id), nome, "v@x.com", 7,
        1.5f, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30.25f, "SP");

    [Fact]
    public void IdentidadesIguaisPorValorENuloOrdenaPrimeiro()
    {
        Assert.True(new IdentidadePessoa(3) == new IdentidadePessoa(3));
        Assert.True(new IdentidadePessoa(3) != new IdentidadePessoa(4));
        // Nenhum equals identity 0.
        Assert.Equal(IdentidadePessoa.Nenhum, new IdentidadePessoa(0));
        // Null is below even identity 0, checked from both sides of the operator.
        Assert.True((IdentidadePessoa?)null < new IdentidadePessoa(0) && new IdentidadePessoa(0) > (IdentidadePessoa?)null);
        // Null is not less than null.
        Assert.False((IdentidadePessoa?)null < (IdentidadePessoa?)null);
        Assert.True(new IdentidadePessoa(2) <= new IdentidadePessoa(2) && new IdentidadePessoa(1) < new IdentidadePessoa(2));
        // Order puts null first, then the values in ascending order.
        Assert.Equal([null, 1, 5], new List<IdentidadePessoa?> { new(5), null, new(1) }.Order().Select(i => i?.Valor));

        Assert.True(new IdentidadeVeiculoTeste(3) == new IdentidadeVeiculoTeste(3));
        Assert.True(new IdentidadeVeiculoTeste(3) != new IdentidadeVeiculoTeste(4));
        Assert.True(null! < new IdentidadeVeiculoTeste(0) && new IdentidadeVeiculoTeste(0) > null!);
        Assert.False((IdentidadeVeiculoTeste)null! < null!);
        Assert.Equal([null, 1, 5], new List<IdentidadeVeiculoTeste?> { new(5), null, new(1) }.Order().Select(i => i?.Valor));
        // Any value compares above null, so CompareTo(null) gives 1.
        Assert.Equal(1, ((IComparable)new IdentidadeVeiculoTeste(1)).CompareTo(null));
        // The reverse also holds for all four types: null is never greater than, or greater than
        // or equal to, a value.
        Assert.False((IdentidadePessoa?)null > new IdentidadePessoa(0) || (IdentidadePessoa?)null >= new IdentidadePessoa(0));
        Assert.False((IdentidadeVeiculoTeste)null! > new IdentidadeVeiculoTeste(0) || (IdentidadeVeiculoTeste)null! >= new IdentidadeVeiculoTeste(0));
        Assert.False((PessoaMsgId?)null > new PessoaMsgId(0) || (PessoaMsgId?)null >= new PessoaMsgId(0));
        Assert.False((VeiculoMsgId?)null > new VeiculoMsgId(0) || (VeiculoMsgId?)null >= new VeiculoMsgId(0));
    }

    [Fact]
    public void IdentidadesRecusamOutroTipoNaComparacao()
    {
        // All four types are used through IComparable, so the object overload of CompareTo is the
        // one tested.
        IComparable[] identidades = [new IdentidadePessoa(1), new IdentidadeVeiculoTeste(1), new PessoaMsgId(1), new VeiculoMsgId(1)];
        foreach (var identidade in identidades)
            Assert.Throws<ArgumentException>(() => identidade.CompareTo(new object()));
    }

    [Fact]
    public void AlteracoesRecusamNuloEDizemSeMudaram()
    {
        Assert.Throws<ArgumentNullException>(() => new Pessoa(new(1), null!, "e", 1, "SP"));
        Assert.Throws<ArgumentNullException>(() => Veiculo(1, null!));
        var pessoa = new Pessoa(new(1), "Ana", "a@x.com", 30, "SP");
        // Assert.Same shows these results are single shared instances, so callers can compare them
        // by reference.
        Assert.Same(AlteracaoRealizada.SemMudancas, pessoa.AlterarNome("Ana"));
        // The name comparison is case-sensitive: "ana" counts as a change from "Ana".
        Assert.Same(AlteracaoRealizada.Corretamente, pessoa.AlterarNome("ana"));
        Assert.Equal("ana", pessoa.Nome);
        Assert.Same(AlteracaoRealizada.SemMudancas, pessoa.AlterarIdade(30));
        Assert.Throws<ArgumentNullException>(() => pessoa.AlterarEstado(null!));
        // The refused null left the state unchanged.
        Assert.Equal("SP", pessoa.Estado);

        var veiculo = Veiculo(1);
        Assert.Same(AlteracaoRealizada.SemMudancas, veiculo.AlterarEmail("v@x.com"));
        Assert.Same(AlteracaoRealizada.Corretamente, veiculo.AlterarEstado("RJ"));
        Assert.Equal("RJ", veiculo.Estado);
        Assert.Throws<ArgumentNullException>(() => veiculo.AlterarNome(null!));
    }
}
