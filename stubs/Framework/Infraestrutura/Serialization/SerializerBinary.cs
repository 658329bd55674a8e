// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex.Framework.Infraestrutura.Serialization;

/// <summary>
/// Writes a value to a stream in a binary form and reads it back.
/// </summary>
public interface SerializerBinary
{
    void Serialize<T>(Stream stream, T value);

    T Deserialize<T>(Stream stream);
}
