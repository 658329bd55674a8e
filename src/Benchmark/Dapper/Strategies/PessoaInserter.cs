/*
 * Contract for strategies that insert a batch of people rows on a connection and transaction
 * supplied by the caller.
 */
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper.Strategies;

public interface PessoaInserter
{
    string Name { get; }

    Task<int> Insert(
        IReadOnlyList<PessoaBanco> pessoas,
        SqliteConnection connection,
        SqliteTransaction transaction);
}
