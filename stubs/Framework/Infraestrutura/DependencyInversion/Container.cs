// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Microsoft.Extensions.DependencyInjection;

namespace Solribex.Framework.Infraestrutura.DependencyInversion;

/// <summary>
/// A built container: resolves the services registered by a ContainerBuilder. The last registration
/// of a type wins; IEnumerable&lt;T&gt; gives every registration of T. It also serves itself.
/// </summary>
public sealed class Container
{
    internal IServiceProvider Provider { get; set; } = null!;

    internal Container()
    {
    }

    /// <summary>
    /// Resolves T; a missing service throws InvalidOperationException naming the type. Nothing is
    /// registered under a name, so only the unnamed (null) registration is served.
    /// </summary>
    public T Resolve<T>(string? name = null) => (T)Provider.GetRequiredKeyedService(typeof(T), name);
}
