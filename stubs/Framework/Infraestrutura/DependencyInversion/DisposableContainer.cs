// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex.Framework.Infraestrutura.DependencyInversion;

/// <summary>
/// Holds disposables and disposes them, last added first; disposing again does nothing.
/// </summary>
public sealed class DisposableContainer : IDisposable
{
    private readonly List<IDisposable> items = new();

    public void Add(IDisposable item)
    {
        lock (items) items.Add(item);
    }

    public void Dispose()
    {
        IDisposable[] taken;
        lock (items)
        {
            taken = items.ToArray();
            items.Clear();
        }
        for (var i = taken.Length - 1; i >= 0; i--) taken[i].Dispose();
    }
}
