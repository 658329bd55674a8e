// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Microsoft.Extensions.DependencyInjection;
using Solribex.Framework.Infraestrutura.DependencyInversion;

namespace Solribex.Infraestrutura.Dependency;

/// <summary>
/// Holds registrations and builds a Container from them. Each Build gives fresh singletons.
/// </summary>
public abstract class ContainerBuilder
{
    /// <summary>
    /// The registrations of this builder, in order; a composite builder merges its children's.
    /// </summary>
    protected internal abstract IEnumerable<ContainerRegistration> Registrations { get; }

    public Container Build()
    {
        var services = new ServiceCollection();
        var container = new Container();
        services.AddSingleton(container);
        foreach (var registration in Registrations) registration.AddTo(services, container);
        container.Provider = services.BuildServiceProvider();
        return container;
    }
}
