// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex.Infraestrutura.Serialization.Header;

/// <summary>
/// A header code that no registration ties to a type, or that ties to another type than expected.
/// </summary>
public sealed class TypeCodeNotRegisteredException(ushort code)
    : Exception($"Type code {code} is not registered for the expected type.")
{
    public ushort Code { get; } = code;
}
