/*
 * Runs the inherited Create benchmarks with IsMobile overridden to true.
 */
using Solribex.Infraestrutura.APPBenchmark.Benchmark;

namespace Solribex.Infraestrutura.APPBenchmark.BenchmarkMobile
{
    public class CreateMobile : Create
    {
        protected override bool IsMobile => true;
    }
}
