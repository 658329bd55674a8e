// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Framework.Infraestrutura.Serialization;

namespace Solribex.Infraestrutura.Serialization.Protobuf;

/// <summary>
/// SerializerBinary through protobuf-net, one call at a time per instance.
/// </summary>
public sealed class ProtobufSerializerBinarySemaphore : SerializerBinary
{
    private readonly SemaphoreSlim semaphore = new(1, 1);

    public void Serialize<T>(Stream stream, T value)
    {
        semaphore.Wait();
        try { ProtoBuf.Serializer.Serialize(stream, value); }
        finally { semaphore.Release(); }
    }

    public T Deserialize<T>(Stream stream)
    {
        semaphore.Wait();
        try { return ProtoBuf.Serializer.Deserialize<T>(stream); }
        finally { semaphore.Release(); }
    }
}
