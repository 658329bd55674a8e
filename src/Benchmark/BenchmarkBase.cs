/*
 * Base type for benchmark classes; IsMobile is false unless overridden.
 */
namespace Solribex.Infraestrutura.APPBenchmark.Benchmark
{
    public abstract class BenchmarkBase
    {
        protected virtual bool IsMobile => false;
    }
}
