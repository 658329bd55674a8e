// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
#pragma warning disable SYSLIB0050 // The rows are written through their ISerializable members.
using System.Runtime.Serialization;
using System.Text;
using Solribex.Infraestrutura.Serialization.BinarySlim.Contract;
using Solribex.Infraestrutura.Serialization.BinarySlim.TypeFormatting;

namespace Solribex.Infraestrutura.Serialization.BinarySlim;

/// <summary>
/// Writes an object to a stream and reads it back as a given type.
/// </summary>
public interface Serializer
{
    void Serialize(Stream stream, object value);

    object Deserialize(Stream stream, Type type);
}

/// <summary>
/// How arrays are laid out: ArrayPrefixDimensions writes their dimensions ahead of the items.
/// </summary>
public enum ArrayFormat
{
    ArrayPrefixDimensions
}

public sealed record BinarySlimSerializerDefinition(ArrayFormat ArrayFormat);

/// <summary>
/// Writes the entries the contract resolver takes from an object: their count, then for each its
/// name, its type format's code (0 for null) and its value in that format. Reading gives the
/// entries back to the resolver, which builds the object.
/// </summary>
public sealed class BinarySlimSerializer(BinarySlimSerializerDefinition definition, DefaultContractResolver contractResolver,
    TypeFormatDefinitionProvider typeFormats) : Serializer
{
    public BinarySlimSerializerDefinition Definition { get; } = definition;

    public void Serialize(Stream stream, object value)
    {
        var info = contractResolver.GetEntries(value);
        using var writer = new BinaryWriter(stream, Encoding.UTF8, leaveOpen: true);
        writer.Write7BitEncodedInt(info.MemberCount);
        foreach (var entry in info)
        {
            writer.Write(entry.Name);
            if (entry.Value is null)
            {
                writer.Write((byte)0);
                continue;
            }
            var format = typeFormats.Get(entry.ObjectType);
            writer.Write(format.Code);
            format.Write(writer, entry.Value);
        }
    }

    public object Deserialize(Stream stream, Type type)
    {
        using var reader = new BinaryReader(stream, Encoding.UTF8, leaveOpen: true);
        var info = new SerializationInfo(type, new FormatterConverter());
        for (var count = reader.Read7BitEncodedInt(); count > 0; count--)
        {
            var name = reader.ReadString();
            var code = reader.ReadByte();
            if (code == 0)
            {
                info.AddValue(name, null);
                continue;
            }
            var format = typeFormats.Get(code);
            info.AddValue(name, format.Read(reader), format.Type);
        }
        return contractResolver.Create(type, info);
    }
}
