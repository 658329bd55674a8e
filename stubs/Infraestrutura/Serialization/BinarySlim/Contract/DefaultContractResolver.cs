// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
#pragma warning disable SYSLIB0050 // The rows are written through their ISerializable members.
using System.Runtime.Serialization;
using Solribex.Infraestrutura.Serialization.BinarySlim.DotNetSerialization;

namespace Solribex.Infraestrutura.Serialization.BinarySlim.Contract;

/// <summary>
/// The contract of a type is its ISerializable entries: GetEntries takes them from an object, and
/// Create builds an object of the type from them through its registration.
/// </summary>
public sealed class DefaultContractResolver(TypeRegistrationProvider registrations)
{
    public SerializationInfo GetEntries(object value)
    {
        if (value is not ISerializable serializable)
            throw new SerializationException($"{value.GetType()} is not ISerializable.");
        var info = new SerializationInfo(value.GetType(), new FormatterConverter());
        serializable.GetObjectData(info, default(StreamingContext));
        return info;
    }

    public object Create(Type type, SerializationInfo info) => registrations.GetFactory(type)(info);
}
