/*
 * Checks that every pair of conversions between the vehicle and person models and their database
 * forms gives back an object with the same property values. The pairs cover plain, JSON,
 * source-generated JSON, memory, pack, typeless pack, protobuf and header-coded forms, plus
 * building a result page from rows. Header makes a fresh CodeHeaderSerializer on each call. A
 * person round trip writes a coded header to a stream and reads it back. Bytes coded for a person,
 * decoded as a vehicle row, must raise TypeCodeNotRegisteredException whether or not the decoding
 * serializer registers code 60000.
 */
using APPBenchmark.Tests.Modelo;
using Solribex.Framework.Infraestrutura.Serialization;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using Solribex.Infraestrutura.Serialization.BinarySlim;
using Solribex.Infraestrutura.Serialization.BinarySlim.Contract;
using Solribex.Infraestrutura.Serialization.BinarySlim.DotNetSerialization;
using Solribex.Infraestrutura.Serialization.BinarySlim.TypeFormatting;
using Solribex.Infraestrutura.Serialization.Header;
using Solribex.Infraestrutura.Serialization.Header.Code;
using Solribex.Infraestrutura.Serialization.Protobuf;

namespace APPBenchmark.Tests.Infraestrutura;

public class AdaptadorBancoTests
{
    /// <summary>
    /// Built as BenchmarckContainerBuilder registers it: the BinarySlim serializer and codes 60000/60001.
    /// </summary>
    private static CodeHeaderSerializer Header(params HeaderCodeRegistration[] registrations) => new(
        new BinarySlimSerializer(new BinarySlimSerializerDefinition(ArrayFormat.ArrayPrefixDimensions),
            new DefaultContractResolver(new TypeRegistrationProvider()), new TypeFormatDefinitionProvider()),
        registrations.Length > 0 ? registrations : [new(60000, typeof(PessoaBanco)), new(60001, typeof(VeiculoBanco))]);

    /// <summary>
    /// Objects are compared by their public property values, in the order GetProperties returns
    /// them for the runtime type, so both sides must be the same type for the positions to line up.
    /// Assert.Equal on the two arrays compares element by element, so a change in any single
    /// property, a float included, fails the test.
    /// </summary>
    private static object?[] Campos(object o) => o.GetType().GetProperties().Select(p => p.GetValue(o)).ToArray();

    [Fact]
    public void CadaParaBancoVeiculoVoltaPeloSeuParaModelo()
    {
        var veiculo = ModeloTests.Veiculo(42);
        var header = Header();
        // One instance serves both directions of its pair, as with the header serializer below.
        var proto = new ProtobufSerializerBinarySemaphore();
        // The last two entries map a one-row array through CriarPaginaResultadoDeDados and its
        // Solribex form, so building a page from rows must give back the same vehicle as the
        // single conversions.
        VeiculoTeste[] lidos =
        [
            veiculo.ParaBanco().ParaModelo(),
            veiculo.ParaBancoJson().ParaModeloJson(),
            veiculo.ParaBancoJsonSourceGen().ParaModeloJsonSourceGen(),
            veiculo.ParaBancoMemory().ParaModeloMemory(),
            veiculo.ParaBancoPack().ParaModeloPack(),
            veiculo.ParaBancoPackTypeless().ParaModeloPackTypeless(),
            veiculo.ParaBancoProto().ParaModeloProto(),
            veiculo.ParaBancoProtoSolribex(proto).ParaModeloProtoSolribex(proto),
            veiculo.ParaBancoSolribex(header).ParaModeloSolribex(header),
            new[] { veiculo.ParaBanco() }.CriarPaginaResultadoDeDados().Itens.Span[0],
            new[] { veiculo.ParaBancoSolribex(header) }.CriarPaginaResultadoDeDadosSolribex(header).Itens.Span[0],
        ];
        foreach (var lido in lidos)
            Assert.Equal(Campos(veiculo), Campos(lido));
    }

    [Fact]
    public void PessoaVoltaDoBancoEPeloCabecalho()
    {
        var pessoa = new Pessoa(new(7), "Ana", "a@x.com", 30, "SP");
        Assert.Equal(Campos(pessoa), Campos(pessoa.ParaBanco().ParaModelo()));
        Assert.Equal(Campos(pessoa), Campos(new[] { pessoa.ParaBanco() }.CriarPaginaResultadoDeDados().Itens.Span[0]));

        using var stream = new MemoryStream();
        Header().Serialize(stream, CodeHeader.Create(pessoa.ParaBanco()));
        // Rewinds the stream, otherwise reading would start after the bytes just written.
        stream.Position = 0;
        // A second, separate serializer reads, so the code-to-type mapping comes only from its
        // registrations.
        var lido = Header().Deserialize(stream);
        Assert.Equal((60000, typeof(PessoaBanco)), (lido.Code, lido.TypeExpected));
        Assert.Equal(Campos(pessoa), Campos(((PessoaBanco)lido.Payload).ParaModelo()));
    }

    [Fact]
    public void CodigoSemRegistroOuDeOutroTipoLancaTypeCodeNotRegistered()
    {
        var pessoa = new Pessoa(new(7), "Ana", "a@x.com", 30, "SP").ParaBanco();
        using var stream = new MemoryStream();
        Header().Serialize(stream, CodeHeader.Create(pessoa));
        // Puts the person-coded bytes under vehicle row 7, so decoding it as a vehicle meets code
        // 60000.
        var linha = new VeiculoSerializadoBanco(7, stream.ToArray());

        // With the default registrations, 60000 exists but belongs to PessoaBanco, and the
        // exception still reports 60000.
        Assert.Equal(60000, Assert.Throws<TypeCodeNotRegisteredException>(() => linha.ParaModeloSolribex(Header())).Code);
        // This serializer registers only 60001, so code 60000 has no registration at all.
        var semPessoa = Header(new HeaderCodeRegistration(60001, typeof(VeiculoBanco)));
        Assert.Equal(60000, Assert.Throws<TypeCodeNotRegisteredException>(() => linha.ParaModeloSolribex(semPessoa)).Code);
    }
}
