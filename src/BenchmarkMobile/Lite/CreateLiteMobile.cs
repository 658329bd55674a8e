using Solribex.Infraestrutura.APPBenchmark.Benchmark.Lite;

namespace Solribex.Infraestrutura.APPBenchmark.BenchmarkMobile.Lite
{
    public class CreateLiteMobile : CreateLite
    {
        /// <summary>
        /// Runs the inherited benchmarks with the mobile setting switched on.
        /// </summary>
        protected override bool IsMobile => true;
    }
}
