/*
 * Records pairing a display Name with schema DDL or storage settings; ToString returns only Name.
 */
namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

public sealed record SchemaProfile(string Name, string Ddl, string Table)
{
    public override string ToString() => Name;
}

public sealed record StorageProfile(string Name, string DataSource, bool SharedInMemory)
{
    public override string ToString() => Name;
}
