using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

/// <summary>
/// Perfil de conexão para o benchmark: estratégia de conexão, pooling e modo de cache.
/// </summary>
public sealed record ConnectionProfile(
    string Name,
    SqliteConnectionStrategy Strategy,
    bool Pooling,
    SqliteCacheMode Cache,
    bool InMemory)
{
    /// <summary>
    /// The profile name alone is returned, so it appears as the parameter label in benchmark
    /// output.
    /// </summary>
    public override string ToString() => Name;
}
