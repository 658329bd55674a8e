/*
 * Holds the row classes that the Dapper mapping benchmarks materialize. PessoaReadDefault matches
 * the Pessoa columns by name, while PessoaReadTypeMap renames them and relies on ColumnAttribute
 * to link each property to its column.
 */
namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

[System.AttributeUsage(System.AttributeTargets.Property)]
public sealed class ColumnAttribute:Attribute
{
    public ColumnAttribute(string name)=>Name=name;
    public string Name{get;}
}

public sealed class PessoaReadDefault
{
    public int Id { get; set; }
    public string Nome { get; set; }
    public string Email { get; set; }
    public int Idade { get; set; }
    public string Estado { get; set; }
}

public sealed class PessoaReadTypeMap
{
    /// <summary>
    /// Code, FullName, Age and State match no column by name, so without the registered type map
    /// Dapper would leave them unset.
    /// </summary>
    [Column("Id")] public int Code { get; set; }
    [Column("Nome")] public string FullName { get; set; }
    [Column("Email")] public string Email { get; set; }
    [Column("Idade")] public int Age { get; set; }
    [Column("Estado")] public string State { get; set; }
}

public sealed class PessoaReadHandler
{
    public int Id { get; set; }
    public string Nome { get; set; }
    public DateTimeOffset Created { get; set; }
}

public sealed class PessoaReadHandlerTicks
{
    public int Id { get; set; }
    public string Nome { get; set; }
    public long Created { get; set; }
}
