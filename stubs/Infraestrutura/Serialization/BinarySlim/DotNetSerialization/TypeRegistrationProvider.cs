// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.Serialization;

namespace Solribex.Infraestrutura.Serialization.BinarySlim.DotNetSerialization;

/// <summary>
/// How an ISerializable type is built from its entries, found once per type: through its
/// (SerializationInfo, StreamingContext) constructor, or, for a type without one, through its
/// parameterless constructor and then the writable property named by each entry.
/// </summary>
public sealed class TypeRegistrationProvider
{
    private const BindingFlags Constructors = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    private readonly ConcurrentDictionary<Type, Func<SerializationInfo, object>> factories = new();

    public Func<SerializationInfo, object> GetFactory(Type type) => factories.GetOrAdd(type, Register);

    private static Func<SerializationInfo, object> Register(Type type)
    {
        if (!typeof(ISerializable).IsAssignableFrom(type))
            throw new SerializationException($"{type} is not ISerializable.");
        var context = default(StreamingContext);
        var serializationConstructor = type.GetConstructor(Constructors, [typeof(SerializationInfo), typeof(StreamingContext)]);
        if (serializationConstructor is not null)
            return info => serializationConstructor.Invoke([info, context]);
        var constructor = type.GetConstructor(Constructors, Type.EmptyTypes)
            ?? throw new SerializationException($"{type} has neither a serialization nor a parameterless constructor.");
        return info =>
        {
            var value = constructor.Invoke(null);
            foreach (var entry in info)
            {
                var property = type.GetProperty(entry.Name);
                if (property is not { CanWrite: true })
                    throw new SerializationException($"{type} has no writable property {entry.Name}.");
                property.SetValue(value, entry.Value);
            }
            return value;
        };
    }
}
