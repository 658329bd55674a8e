// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using System.Runtime.CompilerServices;

namespace Solribex;

/// <summary>
/// Awaiting helpers: NoSync awaits without returning to the captured context, WithSync returns to it.
/// </summary>
public static class TaskExtensions
{
    public static ConfiguredTaskAwaitable NoSync(this Task task) => task.ConfigureAwait(false);

    public static ConfiguredTaskAwaitable<T> NoSync<T>(this Task<T> task) => task.ConfigureAwait(false);

    public static ConfiguredTaskAwaitable WithSync(this Task task) => task.ConfigureAwait(true);

    public static ConfiguredTaskAwaitable<T> WithSync<T>(this Task<T> task) => task.ConfigureAwait(true);
}
