/*
 * Runs the inherited DapperAotSourceGen benchmarks with IsMobile overridden to return true.
 */
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

namespace Solribex.Infraestrutura.APPBenchmark.BenchmarkMobile.Dapper;

public class DapperAotSourceGenMobile : DapperAotSourceGen
{
    protected override bool IsMobile => true;
}
