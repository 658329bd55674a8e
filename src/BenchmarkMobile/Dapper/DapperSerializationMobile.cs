/*
 * Runs the inherited DapperSerialization benchmarks with IsMobile overridden to return true.
 */
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

namespace Solribex.Infraestrutura.APPBenchmark.BenchmarkMobile.Dapper;

public class DapperSerializationMobile : DapperSerialization
{
    protected override bool IsMobile => true;
}
