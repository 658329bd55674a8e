// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Solribex.Infraestrutura.Dapper.DataAccess;

/// <summary>
/// Named sets of PRAGMAs applied to every new connection, from the most durable to the fastest.
/// </summary>
public enum SqlitePragmaProfile
{
    /// <summary>No PRAGMA at all: SQLite's own defaults.</summary>
    None,
    /// <summary>WAL with synchronous NORMAL.</summary>
    Default,
    /// <summary>SQLite's defaults set explicitly: rollback journal, synchronous FULL.</summary>
    Reset,
    /// <summary>WAL, synchronous NORMAL and foreign keys on, as an application opens its database.</summary>
    Standard,
    /// <summary>Standard plus in-memory temp store and a larger page cache, as a deployed application runs.</summary>
    Realistic,
    /// <summary>WAL without fsync, temp store in memory and a large cache: no durability noise in the timings.</summary>
    Benchmark,
    /// <summary>A local device database: WAL, synchronous NORMAL, temp store in memory and memory-mapped reads.</summary>
    Local,
    /// <summary>Rollback journal with synchronous FULL: every commit on disk before it returns.</summary>
    Safe,
    /// <summary>WAL with synchronous NORMAL.</summary>
    Balanced,
    /// <summary>WAL without fsync and temp store in memory.</summary>
    Fast,
    /// <summary>No journal, no fsync, exclusive lock: fastest, a crash may corrupt the file.</summary>
    Extreme,
}

/// <summary>
/// Describes a connection: pooling, cache mode and the PRAGMAs SqliteDbFactory applies to each new
/// connection. The profile gives the baseline and every override that is set replaces its PRAGMA.
/// </summary>
public sealed record SqliteOptions
{
    private static readonly Dictionary<SqlitePragmaProfile, (string Pragma, string Value)[]> Profiles = new()
    {
        [SqlitePragmaProfile.None] = [],
        [SqlitePragmaProfile.Default] = [("journal_mode", "wal"), ("synchronous", "NORMAL")],
        [SqlitePragmaProfile.Reset] = [("journal_mode", "delete"), ("synchronous", "FULL"), ("locking_mode", "normal"), ("temp_store", "default"), ("cache_size", "-2000"), ("mmap_size", "0")],
        [SqlitePragmaProfile.Standard] = [("journal_mode", "wal"), ("synchronous", "NORMAL"), ("foreign_keys", "ON")],
        [SqlitePragmaProfile.Realistic] = [("journal_mode", "wal"), ("synchronous", "NORMAL"), ("foreign_keys", "ON"), ("temp_store", "memory"), ("cache_size", "-8000")],
        [SqlitePragmaProfile.Benchmark] = [("journal_mode", "wal"), ("synchronous", "OFF"), ("temp_store", "memory"), ("cache_size", "-64000")],
        [SqlitePragmaProfile.Local] = [("journal_mode", "wal"), ("synchronous", "NORMAL"), ("temp_store", "memory"), ("mmap_size", "67108864")],
        [SqlitePragmaProfile.Safe] = [("journal_mode", "delete"), ("synchronous", "FULL")],
        [SqlitePragmaProfile.Balanced] = [("journal_mode", "wal"), ("synchronous", "NORMAL")],
        [SqlitePragmaProfile.Fast] = [("journal_mode", "wal"), ("synchronous", "OFF"), ("temp_store", "memory")],
        [SqlitePragmaProfile.Extreme] = [("journal_mode", "off"), ("synchronous", "OFF"), ("temp_store", "memory"), ("locking_mode", "exclusive")],
    };

    public static SqliteOptions Default { get; } = new();

    /// <summary>The label shown for these options in benchmark results.</summary>
    public string Name { get; init; } = "Default";

    public SqlitePragmaProfile Profile { get; init; } = SqlitePragmaProfile.Default;

    public bool Pooling { get; init; } = true;

    public SqliteCacheMode Cache { get; init; } = SqliteCacheMode.Default;

    /// <summary>Page size in bytes; takes effect only on a new file, so it is applied first.</summary>
    public int? PageSize { get; init; }

    /// <summary>Memory-mapped I/O size in bytes; 0 turns it off.</summary>
    public long? MmapSize { get; init; }

    /// <summary>Page cache size: pages when positive, KiB when negative.</summary>
    public int? CacheSize { get; init; }

    /// <summary>delete, truncate, persist, wal, memory or off.</summary>
    public string? JournalMode { get; init; }

    /// <summary>normal or exclusive.</summary>
    public string? LockingMode { get; init; }

    /// <summary>OFF, NORMAL or FULL.</summary>
    public string? Synchronous { get; init; }

    /// <summary>The journal mode these options ask for: the override, else the profile's, else null.</summary>
    public string? EffectiveJournalMode =>
        JournalMode ?? Array.Find(Profiles[Profile], p => p.Pragma == "journal_mode").Value;

    /// <summary>
    /// The PRAGMA statements for a new connection, in order: page_size before journal_mode, since
    /// the page size can't change once the file is in WAL mode.
    /// </summary>
    internal IEnumerable<string> PragmaStatements()
    {
        var pragmas = new List<(string Pragma, string Value)>(Profiles[Profile]);
        void Set(string pragma, object? value)
        {
            if (value is null) return;
            var text = Convert.ToString(value, CultureInfo.InvariantCulture)!;
            // PRAGMA values can't be bound as parameters, so only plain words and numbers pass.
            if (!Regex.IsMatch(text, "^-?[A-Za-z0-9]+$")) throw new ArgumentException($"Invalid value '{text}' for PRAGMA {pragma}.");
            var index = pragmas.FindIndex(p => p.Pragma == pragma);
            if (index >= 0) pragmas[index] = (pragma, text);
            else pragmas.Insert(pragma == "page_size" ? 0 : pragmas.Count, (pragma, text));
        }

        Set("page_size", PageSize);
        Set("journal_mode", JournalMode);
        Set("synchronous", Synchronous);
        Set("locking_mode", LockingMode);
        Set("cache_size", CacheSize);
        Set("mmap_size", MmapSize);
        return pragmas.Select(p => $"PRAGMA {p.Pragma}={p.Value}");
    }

    public override string ToString() => Name;
}
