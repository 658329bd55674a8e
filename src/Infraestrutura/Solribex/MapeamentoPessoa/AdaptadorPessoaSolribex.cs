/*
 * Converts between the pessoa table and the Pessoa domain object. FromDataReader builds one Pessoa
 * from the current row, reading each column under the name held as a constant in
 * MapeamentoPessoaSolribex. The two ToDbParameters overloads turn either a whole Pessoa or only
 * its identity into named parameters. The Pessoa overload reuses the identity overload, so the id
 * parameter is built by the same code whether a full record or only a key is written.
 */
using System.Collections.Generic;
using Solribex.Framework.Infraestrutura.Serialization;
using Solribex.Infraestrutura.Database.DataMapping;
using Solribex.Infraestrutura.Database.DataTransfer;
using Solribex.Infraestrutura.Database.Sql;
using Solribex.Infraestrutura.Database.Sqlite;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using Solribex.Infraestrutura.Serialization.Header;
using Solribex.Infraestrutura.Serialization.Header.Code;
using Solribex.Infraestrutura.Serialization.Protobuf;

namespace Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoPessoa;

internal sealed class AdaptadorPessoaSolribex
    : DatabaseAdapter<Pessoa>,
      DatabaseToObjectAdapter<Pessoa>,
      ObjectToDatabaseAdapter<Pessoa>,
      ObjectToDatabaseAdapter<IdentidadePessoa>
{
    /// <summary>
    /// The column name is passed in, so the same int-to-identity wrapping can read an id from any
    /// column, not just the pessoa id.
    /// </summary>
    public static IdentidadePessoa GetIdentidade(MappedDbDataReader reader, string coluna)
        => new(reader.GetInt32(coluna));

    public Pessoa FromDataReader(MappedDbDataReader reader)
    {
        return new Pessoa(
            GetIdentidade(reader, MapeamentoPessoaSolribex.Identidade),
            reader.GetNotNullString(MapeamentoPessoaSolribex.Nome),
            reader.GetNotNullString(MapeamentoPessoaSolribex.Email),
            reader.GetInt32(MapeamentoPessoaSolribex.Idade),
            reader.GetNotNullString(MapeamentoPessoaSolribex.Estado)
        );
    }

    public IEnumerable<DbParameterDefinition> ToDbParameters(IdentidadePessoa value)
    {
        yield return new(MapeamentoPessoaSolribex.Identidade, value.Valor);
    }

    /// <summary>
    /// Yields five parameters in column order: id, nome, email, idade, uf. Being an iterator, it
    /// reads nothing from value until the caller enumerates the sequence.
    /// </summary>
    public IEnumerable<DbParameterDefinition> ToDbParameters(Pessoa value)
    {
        foreach (DbParameterDefinition item in ToDbParameters(value.Identidade))
            yield return item;

        yield return new(MapeamentoPessoaSolribex.Nome, value.Nome);
        yield return new(MapeamentoPessoaSolribex.Email, value.Email);
        yield return new(MapeamentoPessoaSolribex.Idade, value.Idade);
        yield return new(MapeamentoPessoaSolribex.Estado, value.Estado);
    }
}
