// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex.Infraestrutura.Serialization.Header.Code;

/// <summary>
/// A payload with the type code it travels under: Create wraps a payload to be written, and
/// CodeHeaderSerializer fills in the code and the registered type.
/// </summary>
public sealed class CodeHeader
{
    internal CodeHeader(ushort code, Type? typeExpected, object payload)
    {
        Code = code;
        TypeExpected = typeExpected;
        Payload = payload;
    }

    public static CodeHeader Create(object payload) => new(0, null, payload);

    public ushort Code { get; }

    /// <summary>
    /// The type registered for Code.
    /// </summary>
    public Type? TypeExpected { get; }

    public object Payload { get; }
}
