// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex;

/// <summary>
/// A value that can hand out a copy of itself, typed.
/// </summary>
public interface Cloneable<T>
{
    T Clone();
}
