// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using System.Collections.Concurrent;

namespace Solribex.Infraestrutura.Diagnostics;

/// <summary>
/// Keeps log entries in memory, in the order they were written.
/// </summary>
public sealed class MemoryLogStorage
{
    private readonly ConcurrentQueue<string> entries = new();

    public IReadOnlyCollection<string> Entries => entries;

    public void Write(string entry) => entries.Enqueue(entry);
}
