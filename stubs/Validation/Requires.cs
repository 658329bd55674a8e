// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Solribex.Validation;

/// <summary>
/// Argument checks.
/// </summary>
public static class Requires
{
    /// <summary>
    /// Throws ArgumentNullException when the value is null.
    /// </summary>
    public static void NotNull<T>([NotNull] T value, [CallerArgumentExpression(nameof(value))] string? paramName = null)
    {
        if (value is null) throw new ArgumentNullException(paramName);
    }
}
