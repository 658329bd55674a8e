// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex.Infraestrutura.Diagnostics;

/// <summary>
/// Log storage kept in memory. The program only registers it; nothing reads or writes it.
/// </summary>
public sealed class MemoryLogStorage
{
}
