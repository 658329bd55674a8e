/*
 * Describes the pessoa table to the database layer and hands it all to the IndexedTableMapping
 * base in the constructor. That covers five typed columns, an index named idx_pessoa_nome on nome
 * in ascending order, and nome registered as the name column. The column list comes from one
 * iterator, which both the constructor and GetDbType read, so the two cannot disagree. The same
 * name constants are what the Pessoa adapter uses to read and write rows.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Solribex.Infraestrutura.Database.DataMapping;
using Solribex.Infraestrutura.Database.Sql;

namespace Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoPessoa;

public sealed class MapeamentoPessoaSolribex : IndexedTableMapping
{
    public const string TableName = "pessoa";

    public const string Identidade = "id";
    public const string Nome = "nome";
    public const string Email = "email";
    public const string Idade = "idade";
    public const string Estado = "uf";

    public MapeamentoPessoaSolribex()
        : base(
            TableName,
            ColumnsIterator(),
            null,
            IndexesIterator(),
            null,
            ColumnGroupsIterator()
        )
    { }

    /// <summary>
    /// Scans the column list for an exact, case-sensitive name match. First throws
    /// InvalidOperationException when the name is none of the five columns, e.g. "Nome" or
    /// "estado".
    /// </summary>
    public static DbType GetDbType(string column)
        => ColumnsIterator()
            .Where(s => s.Name == column)
            .Select(x => x.DbType)
            .First();

    private static IEnumerable<ColumnInfo> ColumnsIterator()
    {
        // Only id is flagged as identity and non-nullable; the other four columns keep the
        // ColumnInfo defaults.
        yield return new(Identidade, DbType.Int32, columnIsIdentity: true, allowsNullable: false, isWritable: true);
        yield return new(Nome, DbType.String);
        yield return new(Email, DbType.String);
        yield return new(Idade, DbType.Int32);
        yield return new(Estado, DbType.String);
    }

    private static IEnumerable<IndexInfo> IndexesIterator()
    {
        yield return new("idx_pessoa_nome", true,
            [
                new(Nome, null, false, SortOrder.Ascending)
            ]
        );
    }

    private static TableMappingColumnGroups ColumnGroupsIterator()
        => new TableMappingColumnGroups()
            .AddNameColumn(Nome);
}
