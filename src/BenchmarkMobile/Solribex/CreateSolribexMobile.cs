/*
 * Runs the inherited CreateSolribex benchmarks with IsMobile overridden to return true.
 */
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Solribex;

namespace Solribex.Infraestrutura.APPBenchmark.BenchmarkMobile.Solribex;

public class CreateSolribexMobile : CreateSolribex
{
    protected override bool IsMobile => true;
}
