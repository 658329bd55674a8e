namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

/// <summary>
/// Estratégia de checkpoint do WAL utilizada durante o benchmark.
/// </summary>
public enum CheckpointStrategy
{
    /// <summary>
    /// AutoCheckpoint and ManualCheckpoint are the two ways the benchmark handles WAL checkpoints.
    /// </summary>
    AutoCheckpoint,
    ManualCheckpoint
}
/// <summary>
/// Estratégia de indexação utilizada durante o benchmark.
/// </summary>
public enum IndexStrategy
{
    None,
    Simple,
    /// <summary>
    /// A covering index holds the queried columns, so lookups can skip reading table rows.
    /// </summary>
    Covering
}
