/*
 * Runs the inherited RepositorioLite benchmarks with IsMobile overridden to return true.
 */
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Lite;

namespace Solribex.Infraestrutura.APPBenchmark.BenchmarkMobile.Lite
{
    public class RepositorioLiteMobile : RepositorioLite
    {
        protected override bool IsMobile => true;
    }
}
