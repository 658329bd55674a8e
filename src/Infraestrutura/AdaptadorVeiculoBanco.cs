/*
 * Converts the test vehicle domain object to and from a flat row type, and to and from a
 * serialized row that pairs the vehicle's identity with a byte payload. There is one pair of
 * methods for each serializer being compared: reflection and source-generated System.Text.Json,
 * MemoryPack, MessagePack with a composite resolver, typeless MessagePack, protobuf-net, and two
 * serializers the caller passes in. Each ParaBanco writer first flattens the vehicle with
 * ParaBanco and then encodes that row, except the typeless writer, which encodes the domain object
 * itself. Each ParaModelo reader decodes only the bytes made by the writer with the same suffix,
 * so the two must always be used as a pair. The Memory region applies the single-row readers
 * element by element, and the CriarPaginaResultado methods wrap that output in a result page.
 */
using MemoryPack;
using MessagePack;
using MessagePack.Resolvers;
using ProtoBuf;
using System.Collections;
using System.Text.Json;
using Solribex.Framework.Infraestrutura.Serialization;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using Solribex.Infraestrutura.Serialization.Header;
using Solribex.Infraestrutura.Serialization.Header.Code;

namespace Solribex.Infraestrutura.APPBenchmark.Infraestrutura;

/// <summary>
/// Static and internal, so these extension methods are visible only within this assembly, and the
/// class holds no state besides the MessagePack options below.
/// </summary>
internal static class AdaptadorVeiculoBanco
{
    /// <summary>
    /// Built once and shared by ParaBancoPack and ParaModeloPack. The composite resolver asks the
    /// generated resolver first and falls back to the standard resolver for types it does not
    /// cover, so both directions must use these same options for the bytes to round-trip.
    /// </summary>
    private static readonly MessagePackSerializerOptions Pack = MessagePackSerializerOptions.Standard.WithResolver(CompositeResolver.Create(GeneratedMessagePackResolver.Instance, StandardResolver.Instance));

    /// <summary>
    /// Flattens the domain vehicle into the row type field by field, unwrapping the identity value
    /// object into Id. Every writer except the typeless one starts here, so a field added to
    /// VeiculoTeste must be copied here and in every reader, or it is lost in those formats.
    /// </summary>
    public static VeiculoBanco ParaBanco(this VeiculoTeste veiculoTeste)
    {
        return new VeiculoBanco()
        {
            Id = veiculoTeste.Identidade.Valor,
            Nome = veiculoTeste.Nome,
            Email = veiculoTeste.Email,
            Idade = veiculoTeste.Idade,
            Dado1 = veiculoTeste.Dado1,
            Dado2 = veiculoTeste.Dado2,
            Dado3 = veiculoTeste.Dado3,
            Dado4 = veiculoTeste.Dado4,
            Dado5 = veiculoTeste.Dado5,
            Dado6 = veiculoTeste.Dado6,
            Dado7 = veiculoTeste.Dado7,
            Dado8 = veiculoTeste.Dado8,
            Dado9 = veiculoTeste.Dado9,
            Dado10 = veiculoTeste.Dado10,
            Dado11 = veiculoTeste.Dado11,
            Dado12 = veiculoTeste.Dado12,
            Dado13 = veiculoTeste.Dado13,
            Dado14 = veiculoTeste.Dado14,
            Dado15 = veiculoTeste.Dado15,
            Dado16 = veiculoTeste.Dado16,
            Dado17 = veiculoTeste.Dado17,
            Dado18 = veiculoTeste.Dado18,
            Dado19 = veiculoTeste.Dado19,
            Dado20 = veiculoTeste.Dado20,
            Dado21 = veiculoTeste.Dado21,
            Dado22 = veiculoTeste.Dado22,
            Dado23 = veiculoTeste.Dado23,
            Dado24 = veiculoTeste.Dado24,
            Dado25 = veiculoTeste.Dado25,
            Dado26 = veiculoTeste.Dado26,
            Dado27 = veiculoTeste.Dado27,
            Dado28 = veiculoTeste.Dado28,
            Dado29 = veiculoTeste.Dado29,
            Dado30 = veiculoTeste.Dado30,
            Estado = veiculoTeste.Estado
        };
    }

    /// <summary>
    /// Serializes the row through reflection-based System.Text.Json straight to UTF-8 bytes. The
    /// identity is also stored outside the payload, and ParaModeloJson takes it from there rather
    /// than from the JSON.
    /// </summary>
    public static VeiculoSerializadoBanco ParaBancoJson(this VeiculoTeste veiculoTeste)
    {
        return new VeiculoSerializadoBanco(veiculoTeste.Identidade.Valor, JsonSerializer.SerializeToUtf8Bytes(veiculoTeste.ParaBanco()));
    }

    /// <summary>
    /// Produces the same JSON as ParaBancoJson, but the type metadata comes from the
    /// source-generated VeiculoJsonContext instead of runtime reflection; its counterpart is
    /// ParaModeloJsonSourceGen.
    /// </summary>
    public static VeiculoSerializadoBanco ParaBancoJsonSourceGen(this VeiculoTeste veiculoTeste)
    {
        return new VeiculoSerializadoBanco(veiculoTeste.Identidade.Valor, JsonSerializer.SerializeToUtf8Bytes(veiculoTeste.ParaBanco(), VeiculoJsonContext.Default.VeiculoBanco));
    }

    public static VeiculoSerializadoBanco ParaBancoMemory(this VeiculoTeste veiculoTeste)
    {
        // The row is held in a local because the MemoryPack overload used here takes its argument
        // by ref, and a ref argument must be an assignable variable, not the result of a call.
        var id = veiculoTeste.Identidade.Valor;
        var pack = veiculoTeste.ParaBanco();
        return new VeiculoSerializadoBanco(id, MemoryPackSerializer.Serialize(ref pack));
    }

    public static VeiculoSerializadoBanco ParaBancoPack(this VeiculoTeste veiculoTeste)
    {
        // Uses the shared Pack options; ParaModeloPack must decode with the same options so that
        // each member is formatted by the same resolver chain.
        return new VeiculoSerializadoBanco(veiculoTeste.Identidade.Valor, MessagePackSerializer.Serialize(veiculoTeste.ParaBanco(), Pack));
    }

    public static VeiculoSerializadoBanco ParaBancoPackTypeless(this VeiculoTeste veiculoTeste)
    {
        // Unlike the other writers, this serializes the VeiculoTeste itself rather than the
        // flattened row. Typeless MessagePack records the runtime type in the payload, which lets
        // ParaModeloPackTypeless rebuild the vehicle with a single cast and without the separate
        // Id column.
        return new VeiculoSerializadoBanco(veiculoTeste.Identidade.Valor, MessagePackSerializer.Typeless.Serialize(veiculoTeste));
    }

    public static VeiculoSerializadoBanco ParaBancoProto(this VeiculoTeste veiculoTeste)
    {
        // protobuf-net writes to a stream, so the row goes into an in-memory buffer, and ToArray
        // copies the written bytes out before the using declaration disposes the stream when the
        // method exits.
        using var stream = new MemoryStream();

        Serializer.Serialize(stream, veiculoTeste.ParaBanco());
        return new VeiculoSerializadoBanco(veiculoTeste.Identidade.Valor, stream.ToArray());
    }

    /// <summary>
    /// Follows the same stream pattern as ParaBancoProto but uses the caller's SerializerBinary;
    /// ParaModeloProtoSolribex must be given a serializer that decodes the same format.
    /// </summary>
    public static VeiculoSerializadoBanco ParaBancoProtoSolribex(this VeiculoTeste veiculoTeste, SerializerBinary serializer)
    {
        using var stream = new MemoryStream();

        serializer.Serialize(stream, veiculoTeste.ParaBanco());
        return new VeiculoSerializadoBanco(veiculoTeste.Identidade.Valor, stream.ToArray());
    }

    /// <summary>
    /// The caller supplies the header serializer, and ParaModeloSolribex needs one that maps the
    /// type code written here back to VeiculoBanco, or reading fails.
    /// </summary>
    public static VeiculoSerializadoBanco ParaBancoSolribex(this VeiculoTeste veiculoTeste, HeaderSerializer<CodeHeader> serializer)
    {
        using var stream = new MemoryStream();
        // The row is wrapped in a CodeHeader so the stream carries a type code ahead of the
        // payload; ParaModeloSolribex relies on that code to check the type.
        serializer.Serialize(stream, CodeHeader.Create(veiculoTeste.ParaBanco()));
        return new VeiculoSerializadoBanco(veiculoTeste.Identidade.Valor, stream.ToArray());
    }

    /// <summary>
    /// Inverse of ParaBanco: it wraps Id back into the identity value object and passes the fields
    /// positionally, so this argument order must match the order of the constructor's parameters.
    /// </summary>
    public static VeiculoTeste ParaModelo(this VeiculoBanco veiculo)
    {
        return new VeiculoTeste(new IdentidadeVeiculoTeste(veiculo.Id),
            veiculo.Nome,
            veiculo.Email,
            veiculo.Idade,
            veiculo.Dado1, veiculo.Dado2, veiculo.Dado3, veiculo.Dado4, veiculo.Dado5,
            veiculo.Dado6, veiculo.Dado7, veiculo.Dado8, veiculo.Dado9, veiculo.Dado10,
            veiculo.Dado11, veiculo.Dado12, veiculo.Dado13, veiculo.Dado14, veiculo.Dado15,
            veiculo.Dado16, veiculo.Dado17, veiculo.Dado18, veiculo.Dado19, veiculo.Dado20,
            veiculo.Dado21, veiculo.Dado22, veiculo.Dado23, veiculo.Dado24, veiculo.Dado25,
            veiculo.Dado26, veiculo.Dado27, veiculo.Dado28, veiculo.Dado29, veiculo.Dado30,
            veiculo.Estado);
    }
    /// <summary>
    /// Decodes the JSON payload into a row and rebuilds the vehicle. The identity comes from the
    /// serialized row's Id column, so the payload's own Id value is never read.
    /// </summary>
    public static VeiculoTeste ParaModeloJson(this VeiculoSerializadoBanco veiculo)
    {
        var veiculoConvertido = JsonSerializer.Deserialize<VeiculoBanco>(veiculo.Entidade);
        return new VeiculoTeste(new IdentidadeVeiculoTeste(veiculo.Id),
           veiculoConvertido.Nome,
           veiculoConvertido.Email,
           veiculoConvertido.Idade,
           veiculoConvertido.Dado1, veiculoConvertido.Dado2, veiculoConvertido.Dado3, veiculoConvertido.Dado4, veiculoConvertido.Dado5,
           veiculoConvertido.Dado6, veiculoConvertido.Dado7, veiculoConvertido.Dado8, veiculoConvertido.Dado9, veiculoConvertido.Dado10,
           veiculoConvertido.Dado11, veiculoConvertido.Dado12, veiculoConvertido.Dado13, veiculoConvertido.Dado14, veiculoConvertido.Dado15,
           veiculoConvertido.Dado16, veiculoConvertido.Dado17, veiculoConvertido.Dado18, veiculoConvertido.Dado19, veiculoConvertido.Dado20,
           veiculoConvertido.Dado21, veiculoConvertido.Dado22, veiculoConvertido.Dado23, veiculoConvertido.Dado24, veiculoConvertido.Dado25,
           veiculoConvertido.Dado26, veiculoConvertido.Dado27, veiculoConvertido.Dado28, veiculoConvertido.Dado29, veiculoConvertido.Dado30,
           veiculoConvertido.Estado);
    }

    /// <summary>
    /// Mirrors ParaModeloJson but uses the source-generated metadata, decoding what
    /// ParaBancoJsonSourceGen wrote; the identity again comes from the Id column.
    /// </summary>
    public static VeiculoTeste ParaModeloJsonSourceGen(this VeiculoSerializadoBanco veiculo)
    {
        var veiculoConvertido = JsonSerializer.Deserialize(veiculo.Entidade, VeiculoJsonContext.Default.VeiculoBanco);
        return new VeiculoTeste(new IdentidadeVeiculoTeste(veiculo.Id),
           veiculoConvertido.Nome,
           veiculoConvertido.Email,
           veiculoConvertido.Idade,
           veiculoConvertido.Dado1, veiculoConvertido.Dado2, veiculoConvertido.Dado3, veiculoConvertido.Dado4, veiculoConvertido.Dado5,
           veiculoConvertido.Dado6, veiculoConvertido.Dado7, veiculoConvertido.Dado8, veiculoConvertido.Dado9, veiculoConvertido.Dado10,
           veiculoConvertido.Dado11, veiculoConvertido.Dado12, veiculoConvertido.Dado13, veiculoConvertido.Dado14, veiculoConvertido.Dado15,
           veiculoConvertido.Dado16, veiculoConvertido.Dado17, veiculoConvertido.Dado18, veiculoConvertido.Dado19, veiculoConvertido.Dado20,
           veiculoConvertido.Dado21, veiculoConvertido.Dado22, veiculoConvertido.Dado23, veiculoConvertido.Dado24, veiculoConvertido.Dado25,
           veiculoConvertido.Dado26, veiculoConvertido.Dado27, veiculoConvertido.Dado28, veiculoConvertido.Dado29, veiculoConvertido.Dado30,
           veiculoConvertido.Estado);
    }
    /// <summary>
    /// Counterpart of ParaBancoMemory: MemoryPack decodes the row from the payload bytes, and the
    /// vehicle is rebuilt with the identity from the Id column.
    /// </summary>
    public static VeiculoTeste ParaModeloMemory(this VeiculoSerializadoBanco veiculo)
    {
        var veiculoConvertido = MemoryPackSerializer.Deserialize<VeiculoBanco>(veiculo.Entidade);
        return new VeiculoTeste(new IdentidadeVeiculoTeste(veiculo.Id),
           veiculoConvertido.Nome,
           veiculoConvertido.Email,
           veiculoConvertido.Idade,
           veiculoConvertido.Dado1, veiculoConvertido.Dado2, veiculoConvertido.Dado3, veiculoConvertido.Dado4, veiculoConvertido.Dado5,
           veiculoConvertido.Dado6, veiculoConvertido.Dado7, veiculoConvertido.Dado8, veiculoConvertido.Dado9, veiculoConvertido.Dado10,
           veiculoConvertido.Dado11, veiculoConvertido.Dado12, veiculoConvertido.Dado13, veiculoConvertido.Dado14, veiculoConvertido.Dado15,
           veiculoConvertido.Dado16, veiculoConvertido.Dado17, veiculoConvertido.Dado18, veiculoConvertido.Dado19, veiculoConvertido.Dado20,
           veiculoConvertido.Dado21, veiculoConvertido.Dado22, veiculoConvertido.Dado23, veiculoConvertido.Dado24, veiculoConvertido.Dado25,
           veiculoConvertido.Dado26, veiculoConvertido.Dado27, veiculoConvertido.Dado28, veiculoConvertido.Dado29, veiculoConvertido.Dado30,
           veiculoConvertido.Estado);
    }

    /// <summary>
    /// Must use the same Pack options that ParaBancoPack used, so that the generated resolver and
    /// the standard resolver are consulted in the same order when decoding.
    /// </summary>
    public static VeiculoTeste ParaModeloPack(this VeiculoSerializadoBanco veiculo)
    {
        var veiculoConvertido = MessagePackSerializer.Deserialize<VeiculoBanco>(veiculo.Entidade, Pack);
        return new VeiculoTeste(new IdentidadeVeiculoTeste(veiculo.Id),
           veiculoConvertido.Nome,
           veiculoConvertido.Email,
           veiculoConvertido.Idade,
           veiculoConvertido.Dado1, veiculoConvertido.Dado2, veiculoConvertido.Dado3, veiculoConvertido.Dado4, veiculoConvertido.Dado5,
           veiculoConvertido.Dado6, veiculoConvertido.Dado7, veiculoConvertido.Dado8, veiculoConvertido.Dado9, veiculoConvertido.Dado10,
           veiculoConvertido.Dado11, veiculoConvertido.Dado12, veiculoConvertido.Dado13, veiculoConvertido.Dado14, veiculoConvertido.Dado15,
           veiculoConvertido.Dado16, veiculoConvertido.Dado17, veiculoConvertido.Dado18, veiculoConvertido.Dado19, veiculoConvertido.Dado20,
           veiculoConvertido.Dado21, veiculoConvertido.Dado22, veiculoConvertido.Dado23, veiculoConvertido.Dado24, veiculoConvertido.Dado25,
           veiculoConvertido.Dado26, veiculoConvertido.Dado27, veiculoConvertido.Dado28, veiculoConvertido.Dado29, veiculoConvertido.Dado30,
           veiculoConvertido.Estado);
    }
    /// <summary>
    /// The whole vehicle, identity included, comes from the payload, and the row's Id is not read.
    /// The cast throws InvalidCastException if the payload decodes to any other type.
    /// </summary>
    public static VeiculoTeste ParaModeloPackTypeless(this VeiculoSerializadoBanco veiculo)
    {
        return (VeiculoTeste)MessagePackSerializer.Typeless.Deserialize(veiculo.Entidade);
    }

    public static VeiculoTeste ParaModeloProto(this VeiculoSerializadoBanco veiculo)
    {
        // The stream wraps the payload array without copying it and is disposed when the method
        // returns; protobuf-net reads the row from the start of the stream.
        using var stream = new MemoryStream(veiculo.Entidade);
        var veiculoConvertido = Serializer.Deserialize<VeiculoBanco>(stream);
        return new VeiculoTeste(new IdentidadeVeiculoTeste(veiculo.Id),
           veiculoConvertido.Nome,
           veiculoConvertido.Email,
           veiculoConvertido.Idade,
           veiculoConvertido.Dado1, veiculoConvertido.Dado2, veiculoConvertido.Dado3, veiculoConvertido.Dado4, veiculoConvertido.Dado5,
           veiculoConvertido.Dado6, veiculoConvertido.Dado7, veiculoConvertido.Dado8, veiculoConvertido.Dado9, veiculoConvertido.Dado10,
           veiculoConvertido.Dado11, veiculoConvertido.Dado12, veiculoConvertido.Dado13, veiculoConvertido.Dado14, veiculoConvertido.Dado15,
           veiculoConvertido.Dado16, veiculoConvertido.Dado17, veiculoConvertido.Dado18, veiculoConvertido.Dado19, veiculoConvertido.Dado20,
           veiculoConvertido.Dado21, veiculoConvertido.Dado22, veiculoConvertido.Dado23, veiculoConvertido.Dado24, veiculoConvertido.Dado25,
           veiculoConvertido.Dado26, veiculoConvertido.Dado27, veiculoConvertido.Dado28, veiculoConvertido.Dado29, veiculoConvertido.Dado30,
           veiculoConvertido.Estado);
    }

    /// <summary>
    /// Counterpart of ParaBancoProtoSolribex: the serializer passed in decodes the row from the
    /// wrapped payload, and the identity comes from the Id column.
    /// </summary>
    public static VeiculoTeste ParaModeloProtoSolribex(this VeiculoSerializadoBanco veiculo, SerializerBinary serializer)
    {
        using var stream = new MemoryStream(veiculo.Entidade);
        var veiculoConvertido = serializer.Deserialize<VeiculoBanco>(stream);
        return new VeiculoTeste(new IdentidadeVeiculoTeste(veiculo.Id),
           veiculoConvertido.Nome,
           veiculoConvertido.Email,
           veiculoConvertido.Idade,
           veiculoConvertido.Dado1, veiculoConvertido.Dado2, veiculoConvertido.Dado3, veiculoConvertido.Dado4, veiculoConvertido.Dado5,
           veiculoConvertido.Dado6, veiculoConvertido.Dado7, veiculoConvertido.Dado8, veiculoConvertido.Dado9, veiculoConvertido.Dado10,
           veiculoConvertido.Dado11, veiculoConvertido.Dado12, veiculoConvertido.Dado13, veiculoConvertido.Dado14, veiculoConvertido.Dado15,
           veiculoConvertido.Dado16, veiculoConvertido.Dado17, veiculoConvertido.Dado18, veiculoConvertido.Dado19, veiculoConvertido.Dado20,
           veiculoConvertido.Dado21, veiculoConvertido.Dado22, veiculoConvertido.Dado23, veiculoConvertido.Dado24, veiculoConvertido.Dado25,
           veiculoConvertido.Dado26, veiculoConvertido.Dado27, veiculoConvertido.Dado28, veiculoConvertido.Dado29, veiculoConvertido.Dado30,
           veiculoConvertido.Estado);
    }

    /// <summary>
    /// Reads the header that ParaBancoSolribex wrote and accepts it only when the type it expects
    /// is VeiculoBanco; the identity comes from the Id column, as in the other readers.
    /// </summary>
    public static VeiculoTeste ParaModeloSolribex(this VeiculoSerializadoBanco veiculo, HeaderSerializer<CodeHeader> serializer)
    {
        using var stream = new MemoryStream(veiculo.Entidade);
        var codeHeader = serializer.Deserialize(stream);

        // The type is checked before the cast, so a header for any other type surfaces as
        // TypeCodeNotRegisteredException carrying its code, not as an InvalidCastException.
        if (codeHeader.TypeExpected != typeof(VeiculoBanco))
            throw new TypeCodeNotRegisteredException(codeHeader.Code);

        VeiculoBanco veiculoConvertido = (VeiculoBanco)codeHeader.Payload;

        return new VeiculoTeste(new IdentidadeVeiculoTeste(veiculo.Id),
           veiculoConvertido.Nome,
           veiculoConvertido.Email,
           veiculoConvertido.Idade,
           veiculoConvertido.Dado1, veiculoConvertido.Dado2, veiculoConvertido.Dado3, veiculoConvertido.Dado4, veiculoConvertido.Dado5,
           veiculoConvertido.Dado6, veiculoConvertido.Dado7, veiculoConvertido.Dado8, veiculoConvertido.Dado9, veiculoConvertido.Dado10,
           veiculoConvertido.Dado11, veiculoConvertido.Dado12, veiculoConvertido.Dado13, veiculoConvertido.Dado14, veiculoConvertido.Dado15,
           veiculoConvertido.Dado16, veiculoConvertido.Dado17, veiculoConvertido.Dado18, veiculoConvertido.Dado19, veiculoConvertido.Dado20,
           veiculoConvertido.Dado21, veiculoConvertido.Dado22, veiculoConvertido.Dado23, veiculoConvertido.Dado24, veiculoConvertido.Dado25,
           veiculoConvertido.Dado26, veiculoConvertido.Dado27, veiculoConvertido.Dado28, veiculoConvertido.Dado29, veiculoConvertido.Dado30,
           veiculoConvertido.Estado);
    }

    /// <summary>
    /// Builds a result page from plain rows. A null sequence is replaced by an empty collection
    /// expression so that ToMemory is never called on null; every page built in this file passes
    /// the same 0 and true.
    /// </summary>
    public static PaginaResultado<VeiculoTeste> CriarPaginaResultadoDeDados(this IEnumerable<VeiculoBanco> dados)
    {
        dados ??= [];

        return new PaginaResultado<VeiculoTeste>(dados.ToMemory().ParaModelo(), 0, true);
    }
    /// <summary>
    /// Follows the same null-to-empty pattern, decoding each serialized row with the
    /// reflection-based JSON reader.
    /// </summary>
    public static PaginaResultado<VeiculoTeste> CriarPaginaResultadoDeDadosJson(this IEnumerable<VeiculoSerializadoBanco> dados)
    {
        dados ??= [];

        return new PaginaResultado<VeiculoTeste>(dados.ToMemory().ParaModeloJson(), 0, true);
    }
    /// <summary>
    /// Follows the same pattern, decoding each row with the MemoryPack reader.
    /// </summary>
    public static PaginaResultado<VeiculoTeste> CriarPaginaResultadoDeDadosMemory(this IEnumerable<VeiculoSerializadoBanco> dados)
    {
        dados ??= [];

        return new PaginaResultado<VeiculoTeste>(dados.ToMemory().ParaModeloMemory(), 0, true);
    }

    /// <summary>
    /// Follows the same pattern, decoding each row with the shared Pack options.
    /// </summary>
    public static PaginaResultado<VeiculoTeste> CriarPaginaResultadoDeDadosPack(this IEnumerable<VeiculoSerializadoBanco> dados)
    {
        dados ??= [];

        return new PaginaResultado<VeiculoTeste>(dados.ToMemory().ParaModeloPack(), 0, true);
    }

    /// <summary>
    /// Follows the same pattern; each vehicle is rebuilt entirely from its typeless payload.
    /// </summary>
    public static PaginaResultado<VeiculoTeste> CriarPaginaResultadoDeDadosPackTypeless(this IEnumerable<VeiculoSerializadoBanco> dados)
    {
        dados ??= [];

        return new PaginaResultado<VeiculoTeste>(dados.ToMemory().ParaModeloPackTypeless(), 0, true);
    }

    /// <summary>
    /// Follows the same pattern, decoding each row with protobuf-net.
    /// </summary>
    public static PaginaResultado<VeiculoTeste> CriarPaginaResultadoDeDadosProto(this IEnumerable<VeiculoSerializadoBanco> dados)
    {
        dados ??= [];

        return new PaginaResultado<VeiculoTeste>(dados.ToMemory().ParaModeloProto(), 0, true);
    }

    /// <summary>
    /// The caller's serializer is passed unchanged to the decode of every row.
    /// </summary>
    public static PaginaResultado<VeiculoTeste> CriarPaginaResultadoDeDadosProtoSolribex(this IEnumerable<VeiculoSerializadoBanco> dados, SerializerBinary serializer)
    {
        dados ??= [];

        return new PaginaResultado<VeiculoTeste>(dados.ToMemory().ParaModeloProtoSolribex(serializer), 0, true);
    }

    /// <summary>
    /// A single row whose header does not expect VeiculoBanco makes the whole page fail with the
    /// exception thrown by the single-row reader.
    /// </summary>
    public static PaginaResultado<VeiculoTeste> CriarPaginaResultadoDeDadosSolribex(this IEnumerable<VeiculoSerializadoBanco> dados, HeaderSerializer<CodeHeader> serializer)
    {
        dados ??= [];

        return new PaginaResultado<VeiculoTeste>(dados.ToMemory().ParaModeloSolribex(serializer), 0, true);
    }

    #region Memory

    /// <summary>
    /// The method group ParaModelo resolves to the single-row overload that takes a VeiculoBanco,
    /// so each row is converted by the same field copy used elsewhere in this file.
    /// </summary>
    public static ReadOnlyMemory<VeiculoTeste> ParaModelo(this ReadOnlyMemory<VeiculoBanco> veiculos)
    {
        return veiculos.ConvertAll(ParaModelo);
    }
    /// <summary>
    /// ReadOnlyMemory has no indexer, so the span is taken once and read by index. The result array
    /// has the same length and order, so output element i comes from row i. An empty input gives an
    /// empty result, and an exception from any row propagates and discards the partly filled array.
    /// </summary>
    public static ReadOnlyMemory<VeiculoTeste> ParaModeloJson(this ReadOnlyMemory<VeiculoSerializadoBanco> veiculos)
    {
        var span = veiculos.Span;
        var memory = new VeiculoTeste[veiculos.Length];
        for (int i = 0; i < memory.Length; i++)
            memory[i] = span[i].ParaModeloJson();

        return new ReadOnlyMemory<VeiculoTeste>(memory);
    }
    /// <summary>
    /// Uses the same index-by-index loop as ParaModeloJson, with the MemoryPack single-row reader.
    /// </summary>
    public static ReadOnlyMemory<VeiculoTeste> ParaModeloMemory(this ReadOnlyMemory<VeiculoSerializadoBanco> veiculos)
    {
        var span = veiculos.Span;
        var memory = new VeiculoTeste[veiculos.Length];
        for (int i = 0; i < memory.Length; i++)
            memory[i] = span[i].ParaModeloMemory();

        return new ReadOnlyMemory<VeiculoTeste>(memory);
    }

    /// <summary>
    /// Uses the same loop, with the Pack reader, so every element is decoded with the shared
    /// options.
    /// </summary>
    public static ReadOnlyMemory<VeiculoTeste> ParaModeloPack(this ReadOnlyMemory<VeiculoSerializadoBanco> veiculos)
    {
        var span = veiculos.Span;
        var memory = new VeiculoTeste[veiculos.Length];
        for (int i = 0; i < memory.Length; i++)
            memory[i] = span[i].ParaModeloPack();

        return new ReadOnlyMemory<VeiculoTeste>(memory);
    }

    /// <summary>
    /// Uses the same loop; each element is rebuilt entirely from its payload, so the Id column of
    /// each input row is ignored.
    /// </summary>
    public static ReadOnlyMemory<VeiculoTeste> ParaModeloPackTypeless(this ReadOnlyMemory<VeiculoSerializadoBanco> veiculos)
    {
        var span = veiculos.Span;
        var memory = new VeiculoTeste[veiculos.Length];
        for (int i = 0; i < memory.Length; i++)
            memory[i] = span[i].ParaModeloPackTypeless();

        return new ReadOnlyMemory<VeiculoTeste>(memory);
    }

    /// <summary>
    /// Uses the same loop, with the protobuf-net reader; each row gets its own stream over its
    /// payload.
    /// </summary>
    public static ReadOnlyMemory<VeiculoTeste> ParaModeloProto(this ReadOnlyMemory<VeiculoSerializadoBanco> veiculos)
    {
        var span = veiculos.Span;
        var memory = new VeiculoTeste[veiculos.Length];
        for (int i = 0; i < memory.Length; i++)
            memory[i] = span[i].ParaModeloProto();

        return new ReadOnlyMemory<VeiculoTeste>(memory);
    }

    /// <summary>
    /// Uses the same loop, and one serializer instance is used for every row in the input.
    /// </summary>
    public static ReadOnlyMemory<VeiculoTeste> ParaModeloProtoSolribex(this ReadOnlyMemory<VeiculoSerializadoBanco> veiculos, SerializerBinary serializer)
    {
        var span = veiculos.Span;
        var memory = new VeiculoTeste[veiculos.Length];
        for (int i = 0; i < memory.Length; i++)
            memory[i] = span[i].ParaModeloProtoSolribex(serializer);

        return new ReadOnlyMemory<VeiculoTeste>(memory);
    }

    /// <summary>
    /// A single record with an unexpected type code aborts the whole conversion through the
    /// exception thrown by ParaModeloSolribex.
    /// </summary>
    public static ReadOnlyMemory<VeiculoTeste> ParaModeloSolribex(this ReadOnlyMemory<VeiculoSerializadoBanco> veiculos, HeaderSerializer<CodeHeader> serializer)
    {
        // Uses the same loop; the header serializer is shared across rows, and the type check runs
        // once for each element.
        var span = veiculos.Span;
        var memory = new VeiculoTeste[veiculos.Length];
        for (int i = 0; i < memory.Length; i++)
            memory[i] = span[i].ParaModeloSolribex(serializer);

        return new ReadOnlyMemory<VeiculoTeste>(memory);
    }
    #endregion
}
