// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using System.Runtime.Serialization;

namespace Solribex;

/// <summary>
/// Typed access to the entries of a SerializationInfo.
/// </summary>
public static class SerializationInfoExtensions
{
    /// <summary>
    /// Reads the entry as T; a missing entry or a null value throws SerializationException.
    /// </summary>
    public static T GetNotNullValue<T>(this SerializationInfo info, string name) =>
        (T)(info.GetValue(name, typeof(T)) ?? throw new SerializationException($"Entry '{name}' is null."));

    /// <summary>
    /// Adds the entry under the declared type T rather than the value's runtime type.
    /// </summary>
    public static void AddValue<T>(this SerializationInfo info, string name, T value) =>
        info.AddValue(name, value, typeof(T));
}
