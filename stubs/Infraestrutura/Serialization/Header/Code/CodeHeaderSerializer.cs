// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using System.Buffers.Binary;
using System.Runtime.Serialization;
using Solribex.Framework.Infraestrutura.Serialization;
using Solribex.Infraestrutura.Serialization.BinarySlim;

namespace Solribex.Infraestrutura.Serialization.Header.Code;

/// <summary>
/// Writes the code registered for the payload's type (two bytes, little endian), then the payload
/// through the serializer; reading looks the code up and reads the payload as its registered type.
/// A code or a type with no registration throws TypeCodeNotRegisteredException.
/// </summary>
public sealed class CodeHeaderSerializer : HeaderSerializer<CodeHeader>
{
    private readonly Serializer serializer;
    private readonly Dictionary<ushort, Type> types;
    private readonly Dictionary<Type, ushort> codes;

    public CodeHeaderSerializer(Serializer serializer, IEnumerable<HeaderCodeRegistration> registrations)
    {
        this.serializer = serializer;
        types = registrations.ToDictionary(r => r.Code, r => r.Type);
        codes = types.ToDictionary(p => p.Value, p => p.Key);
    }

    public void Serialize(Stream stream, CodeHeader header)
    {
        if (!codes.TryGetValue(header.Payload.GetType(), out var code))
            throw new SerializationException($"{header.Payload.GetType()} has no header code registration.");
        Span<byte> bytes = stackalloc byte[2];
        BinaryPrimitives.WriteUInt16LittleEndian(bytes, code);
        stream.Write(bytes);
        serializer.Serialize(stream, header.Payload);
    }

    public CodeHeader Deserialize(Stream stream)
    {
        Span<byte> bytes = stackalloc byte[2];
        stream.ReadExactly(bytes);
        var code = BinaryPrimitives.ReadUInt16LittleEndian(bytes);
        if (!types.TryGetValue(code, out var type)) throw new TypeCodeNotRegisteredException(code);
        return new CodeHeader(code, type, serializer.Deserialize(stream, type));
    }
}
