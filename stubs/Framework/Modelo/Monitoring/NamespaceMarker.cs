// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex.Framework.Modelo.Monitoring;

/// <summary>
/// Keeps this namespace in the assembly for the files that import it while they use nothing from
/// it yet; drop it once a type of the namespace lands here.
/// </summary>
internal static class NamespaceMarker
{
}
