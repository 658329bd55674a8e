/*
 * Describes the VeiculoSerializada table: an int identity id and one binary entidade column that
 * holds the serialized vehicle, with no indexes or column groups given to the base. GetDbType
 * reads the same column iterator as the constructor.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Solribex.Infraestrutura.Database.DataMapping;
using Solribex.Infraestrutura.Database.Sql;

namespace Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoVeiculo;

public sealed class MapeamentoVeiculoSolribex : IndexedTableMapping
{
    public const string TableName = "VeiculoSerializada";

    public const string Identidade = "id";
    public const string Entidade = "entidade";

    public MapeamentoVeiculoSolribex()
        : base(
            TableName,
            ColumnsIterator()
        )
    { }

    /// <summary>
    /// First throws InvalidOperationException for any name other than id or entidade.
    /// </summary>
    public static DbType GetDbType(string column)
        => ColumnsIterator()
            .Where(s => s.Name == column)
            .Select(x => x.DbType)
            .First();

    private static IEnumerable<ColumnInfo> ColumnsIterator()
    {
        yield return new(Identidade, DbType.Int32, columnIsIdentity: true, allowsNullable: false, isWritable: true);
        yield return new(Entidade, DbType.Binary);
    }
}
