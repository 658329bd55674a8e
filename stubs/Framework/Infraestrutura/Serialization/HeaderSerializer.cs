// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex.Framework.Infraestrutura.Serialization;

/// <summary>
/// Writes a header that describes its payload, then the payload; reading gives the header back
/// with the payload in it.
/// </summary>
public interface HeaderSerializer<THeader>
{
    void Serialize(Stream stream, THeader header);

    THeader Deserialize(Stream stream);
}

/// <summary>
/// Ties a header code to the type whose payloads carry it; each type needs its own code.
/// </summary>
public sealed record HeaderCodeRegistration(ushort Code, Type Type);
