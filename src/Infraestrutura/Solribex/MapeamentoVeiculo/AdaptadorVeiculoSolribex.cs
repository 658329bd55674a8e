/*
 * Maps VeiculoTeste to a two-column table in which everything but the id lives in one binary blob.
 * Writing converts the vehicle to a VeiculoBanco through AdaptadorVeiculoBanco, wraps it in a
 * CodeHeader and serializes it with the injected HeaderSerializer. Reading deserializes the blob
 * through that same serializer and checks that the header's expected type is VeiculoBanco. It then
 * rebuilds the VeiculoTeste from the payload fields plus the separate id column. The serializer
 * instance must be able to resolve the code written for VeiculoBanco, or reads of stored rows
 * fail.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using Solribex.Framework.Infraestrutura.Serialization;
using Solribex.Infraestrutura.Database.DataMapping;
using Solribex.Infraestrutura.Database.DataTransfer;
using Solribex.Infraestrutura.Database.Sql;
using Solribex.Infraestrutura.Database.Sqlite;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using Solribex.Infraestrutura.Serialization.Header;
using Solribex.Infraestrutura.Serialization.Header.Code;

namespace Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoVeiculo;

internal sealed class AdaptadorVeiculoSolribex
    (HeaderSerializer<CodeHeader> serializer)
    : DatabaseAdapter<VeiculoTeste>,
      DatabaseToObjectAdapter<VeiculoTeste>,
      ObjectToDatabaseAdapter<VeiculoTeste>,
      ObjectToDatabaseAdapter<IdentidadeVeiculoTeste>
{
    public static IdentidadeVeiculoTeste GetIdentidade(MappedDbDataReader reader, string coluna)
        => new(reader.GetInt32(coluna));

    public VeiculoTeste FromDataReader(MappedDbDataReader reader)
    {
        using MemoryStream ms = new MemoryStream(reader.GetBytes(MapeamentoVeiculoSolribex.Entidade));
        CodeHeader header = serializer.Deserialize(ms);

        // Rejects any blob whose header resolves to a type other than VeiculoBanco, reporting the
        // code read, before the payload is cast.
        if (header.TypeExpected != typeof(VeiculoBanco))
            throw new TypeCodeNotRegisteredException(header.Code);

        // The null-forgiving cast depends on the type check just above having passed.
        VeiculoBanco dado = (VeiculoBanco) header.Payload!;
        
        return new VeiculoTeste(
            GetIdentidade(reader, MapeamentoVeiculoSolribex.Identidade),
            dado.Nome,
            dado.Email,
            dado.Idade,
            dado.Dado1,
            dado.Dado2,
            dado.Dado3,
            dado.Dado4,
            dado.Dado5,
            dado.Dado6,
            dado.Dado7,
            dado.Dado8,
            dado.Dado9,
            dado.Dado10,
            dado.Dado11,
            dado.Dado12,
            dado.Dado13,
            dado.Dado14,
            dado.Dado15,
            dado.Dado16,
            dado.Dado17,
            dado.Dado18,
            dado.Dado19,
            dado.Dado20,
            dado.Dado21,
            dado.Dado22,
            dado.Dado23,
            dado.Dado24,
            dado.Dado25,
            dado.Dado26,
            dado.Dado27,
            dado.Dado28,
            dado.Dado29,
            dado.Dado30,
            dado.Estado
        );
    }

    public IEnumerable<DbParameterDefinition> ToDbParameters(IdentidadeVeiculoTeste value)
    {
        yield return new(MapeamentoVeiculoSolribex.Identidade, value.Valor);
    }

    /// <summary>
    /// The blob is serialized when enumeration starts, before anything is yielded. The parameters
    /// come out as id, then entidade, and the stream is disposed when enumeration ends.
    /// </summary>
    public IEnumerable<DbParameterDefinition> ToDbParameters(VeiculoTeste value)
    {
        using MemoryStream ms = new MemoryStream();

        VeiculoBanco dado = AdaptadorVeiculoBanco.ParaBanco(value);
        CodeHeader header = CodeHeader.Create(dado);

        serializer.Serialize(ms, header);

        foreach (DbParameterDefinition item in ToDbParameters(value.Identidade))
            yield return item;

        // MemoryStream.ToArray returns a copy of the written bytes, so the parameter value stays
        // usable after the stream is disposed.
        yield return new(MapeamentoVeiculoSolribex.Entidade, ms.ToArray());
    }
}
