/*
 * Configures BenchmarkDotNet for a long monitoring run. It uses the same columns, ordering and
 * exporters as BenchmarkConfig but drops the threading diagnoser. Its single job does no warmup
 * and measures one invocation per iteration over 100 iterations.
 */
namespace Solribex.Infraestrutura.APPBenchmark.Benchmark
{
    using BenchmarkDotNet.Columns;
    using BenchmarkDotNet.Configs;
    using BenchmarkDotNet.Diagnosers;
    using BenchmarkDotNet.Jobs;
    using BenchmarkDotNet.Order;
    using BenchmarkDotNet.Reports;
    using BenchmarkDotNet.Exporters;
    using BenchmarkDotNet.Exporters.Csv;

    public sealed class BenchmarkConfigMonitoring : ManualConfig
    {
        public BenchmarkConfigMonitoring()
        {
            this.SummaryStyle = SummaryStyle.Default.WithRatioStyle(RatioStyle.Trend);

            // Only memory and exception diagnosers are added here; lock and thread-pool statistics
            // are not collected.
            this.AddDiagnoser(MemoryDiagnoser.Default);            
            this.AddDiagnoser(ExceptionDiagnoser.Default);
            this.AddColumn(StatisticColumn.Median);
            this.AddColumn(StatisticColumn.P95);
            this.AddColumn(StatisticColumn.Min);
            this.AddColumn(StatisticColumn.Max);
            this.AddColumn(RankColumn.Arabic);
            this.AddColumn(CategoriesColumn.Default);
            this.AddColumn(StatisticalTestColumn.Create("3%"));
            this.WithOrderer(new DefaultOrderer(SummaryOrderPolicy.FastestToSlowest));
            this.AddExporter(MarkdownExporter.GitHub);
            this.AddExporter(CsvExporter.Default);
            this.AddExporter(CsvMeasurementsExporter.Default);

            // With no warmup, the first iterations include JIT and cold-start cost in the
            // measurements.
            AddJob(Job.Default.WithWarmupCount(0).WithIterationCount(100).WithInvocationCount(1).WithUnrollFactor(1).WithId("Monitoring"));
        }
    }
}
