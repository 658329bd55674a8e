// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex;

/// <summary>
/// Throw helpers typed to sit inside expressions.
/// </summary>
public static class Throws
{
    /// <summary>
    /// Throws because a comparison was handed an object that is not of <paramref name="type"/>; the
    /// int return type only lets the call stand in a conditional expression.
    /// </summary>
    public static int CompareTypeMismatch(Type type) =>
        throw new ArgumentException($"Object must be of type {type.Name}.", "obj");
}
