// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Microsoft.Extensions.DependencyInjection;
using Solribex.Framework.Infraestrutura.DependencyInversion;

namespace Solribex.Infraestrutura.Dependency;

/// <summary>
/// One service: made from an instance, a factory or by constructor injection of an implementation
/// type (the public constructor with the most parameters the container can fill), as a singleton
/// (made on first resolve, then cached) or a transient. The service type may be an open generic.
/// </summary>
public sealed class ContainerRegistration
{
    private readonly Type service;
    private readonly Type? implementation;
    private readonly Func<Container, object>? factory;
    private readonly bool singleton;
    private bool abstractions;

    internal ContainerRegistration(Type service, Type? implementation, Func<Container, object>? factory, bool singleton)
    {
        this.service = service;
        this.implementation = implementation;
        this.factory = factory;
        this.singleton = singleton;
    }

    /// <summary>
    /// A copy that is also registered under every interface and base class (object aside) of the
    /// implementation; a singleton is one instance under all of them. An open generic gets its
    /// generic interfaces and base classes, each with its own instances.
    /// </summary>
    public ContainerRegistration WithAbstractions()
    {
        var copy = (ContainerRegistration)MemberwiseClone();
        copy.abstractions = true;
        return copy;
    }

    internal void AddTo(IServiceCollection services, Container container)
    {
        var type = implementation ?? service;
        var types = new List<Type> { service };
        if (abstractions)
        {
            var more = type.GetInterfaces().ToList();
            for (var b = type.BaseType; b is not null && b != typeof(object); b = b.BaseType) more.Add(b);
            // An open generic is exposed only under the generics that take its parameters as they are.
            if (type.IsGenericTypeDefinition) more = more.Where(t => t.IsGenericType && t.GetGenericArguments().SequenceEqual(type.GetGenericArguments())).Select(t => t.GetGenericTypeDefinition()).ToList();
            types.AddRange(more);
        }
        var lifetime = singleton ? ServiceLifetime.Singleton : ServiceLifetime.Transient;
        if (service.IsGenericTypeDefinition)
        {
            foreach (var t in types.Distinct()) services.Add(new ServiceDescriptor(t, type, lifetime));
            return;
        }
        var make = factory is not null ? () => factory(container) : (Func<object>)(() => ActivatorUtilities.CreateInstance(container.Provider, type));
        if (singleton)
        {
            var once = new Lazy<object>(make);
            make = () => once.Value;
        }
        foreach (var t in types.Distinct()) services.Add(new ServiceDescriptor(t, _ => make(), lifetime));
    }
}
