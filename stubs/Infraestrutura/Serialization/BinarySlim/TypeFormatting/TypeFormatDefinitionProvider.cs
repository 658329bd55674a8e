// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using System.Runtime.Serialization;

namespace Solribex.Infraestrutura.Serialization.BinarySlim.TypeFormatting;

/// <summary>
/// How one value type is written and read, and the code that marks it on the wire.
/// </summary>
public sealed record TypeFormatDefinition(byte Code, Type Type, Action<BinaryWriter, object> Write, Func<BinaryReader, object> Read);

/// <summary>
/// The formats of the entry types the rows carry: int, float and string.
/// </summary>
public sealed class TypeFormatDefinitionProvider
{
    private readonly TypeFormatDefinition[] formats =
    [
        new(1, typeof(int), (w, v) => w.Write((int)v), r => r.ReadInt32()),
        new(2, typeof(float), (w, v) => w.Write((float)v), r => r.ReadSingle()),
        new(3, typeof(string), (w, v) => w.Write((string)v), r => r.ReadString()),
    ];

    public TypeFormatDefinition Get(Type type) =>
        formats.FirstOrDefault(f => f.Type == type) ?? throw new SerializationException($"No format for {type}.");

    public TypeFormatDefinition Get(byte code) =>
        formats.FirstOrDefault(f => f.Code == code) ?? throw new SerializationException($"No format with code {code}.");
}
