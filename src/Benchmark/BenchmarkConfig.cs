/*
 * Builds BenchmarkDotNet configurations that share one reporting setup and differ only in the jobs
 * they run. The protected constructor adds the diagnosers, extra columns, fastest-first ordering
 * and the GitHub Markdown and CSV exporters, then registers every job it receives. The sealed
 * subclasses pass their own jobs. Each job starts from CreateDefaultJob, so GC mode, environment
 * variables and ids are the only settings they change.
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

    public class BenchmarkConfig : ManualConfig
    {
        /// <summary>
        /// The public parameterless constructor runs a single job with the id "Default".
        /// </summary>
        public BenchmarkConfig()
            : this(CreateDefaultJob())
        {
        }

        protected BenchmarkConfig(params Job[] jobs)
        {
            this.SummaryStyle = SummaryStyle.Default.WithRatioStyle(RatioStyle.Trend);

            this.AddDiagnoser(MemoryDiagnoser.Default);
            this.AddDiagnoser(ThreadingDiagnoser.Default);
            this.AddDiagnoser(ExceptionDiagnoser.Default);
            this.AddColumn(StatisticColumn.Median);
            this.AddColumn(StatisticColumn.P95);
            this.AddColumn(StatisticColumn.Min);
            this.AddColumn(StatisticColumn.Max);
            this.AddColumn(RankColumn.Arabic);
            this.AddColumn(CategoriesColumn.Default);
            // Compares each benchmark against the baseline with a 3% threshold, so changes smaller
            // than that are reported as no difference.
            this.AddColumn(StatisticalTestColumn.Create("3%"));
            this.WithOrderer(new DefaultOrderer(SummaryOrderPolicy.FastestToSlowest));
            this.AddExporter(MarkdownExporter.GitHub);
            this.AddExporter(CsvExporter.Default);
            this.AddExporter(CsvMeasurementsExporter.Default);

            // With no jobs passed, only the shared columns and exporters are set and no job is
            // added.
            foreach (var job in jobs)
                this.AddJob(job);
        }

        /// <summary>
        /// Three warmup and five measured iterations, each invoking the benchmark once; the unroll
        /// factor must divide the invocation count, so both are 1.
        /// </summary>
        protected static Job CreateDefaultJob() => Job.Default
            .WithWarmupCount(3)
            .WithIterationCount(5)
            .WithInvocationCount(1)
            .WithUnrollFactor(1)
            .WithId("Default");
    }

    public sealed class BenchmarkConfigGc : BenchmarkConfig
    {
        /// <summary>
        /// Runs the same benchmarks under server GC, under server GC with GC dynamic adaptation
        /// switched off through the runtime environment variable set to 0, and under workstation
        /// GC, so the three results sit side by side.
        /// </summary>
        public BenchmarkConfigGc()
            : base(CreateDefaultJob().WithGcServer(true).WithId("ServerGC")
                  , CreateDefaultJob().WithGcServer(true).WithEnvironmentVariable("DOTNET_GCDynamicAdaptationMode", "0").WithId("ServerGCNoDatas")
                  , CreateDefaultJob().WithGcServer(false).WithId("WorkstationGC"))
        {

        }
    }

    public sealed class BenchmarkConfigAot : BenchmarkConfig
    {
        /// <summary>
        /// Only the job id differs from the default job.
        /// </summary>
        public BenchmarkConfigAot()
            : base(CreateDefaultJob().WithId("Jit"))
        {

        }
    }

    public sealed class BenchmarkConfigIoOutlier : BenchmarkConfig
    {
        /// <summary>
        /// Runs exactly the default job, including its "Default" id.
        /// </summary>
        public BenchmarkConfigIoOutlier()
            : base(CreateDefaultJob())
        {

        }
    }
}
