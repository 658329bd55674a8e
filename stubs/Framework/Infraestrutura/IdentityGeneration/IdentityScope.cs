// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex.Framework.Infraestrutura.IdentityGeneration;

/// <summary>
/// The key of one identity counter: every identity generated in the same scope comes from the same
/// counter. Equal names are the same scope.
/// </summary>
public sealed record IdentityScope(string Name)
{
    /// <summary>
    /// The scope of a type, keyed by its full name.
    /// </summary>
    public static IdentityScope FromType<T>() => new(typeof(T).FullName!);
}
