// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Framework.Infraestrutura.DependencyInversion;

namespace Solribex.Infraestrutura.Dependency;

/// <summary>
/// A builder over a fixed list of registrations, or a composite of builders merged in order (a later
/// registration of a type wins on resolve). Subclasses pass their registrations to the base
/// constructor, made with the static Create* methods.
/// </summary>
public class ImmutableContainerBuilder : ContainerBuilder
{
    private readonly IReadOnlyList<ContainerRegistration> registrations;

    public ImmutableContainerBuilder(IEnumerable<ContainerRegistration> registrations) => this.registrations = registrations.ToList();

    public ImmutableContainerBuilder(IEnumerable<ContainerBuilder> builders) : this(builders.SelectMany(b => b.Registrations))
    {
    }

    protected internal override IEnumerable<ContainerRegistration> Registrations => registrations;

    /// <summary>
    /// A builder whose every registration is also registered under its abstractions.
    /// </summary>
    public ImmutableContainerBuilder WithAbstractions() => new(registrations.Select(r => r.WithAbstractions()));

    /// <summary>
    /// A singleton of T made by constructor injection (T may be internal).
    /// </summary>
    public static ContainerRegistration CreateSingleton<T>() => new(typeof(T), null, null, true);

    public static ContainerRegistration CreateSingleton<T>(T instance) => new(typeof(T), instance!.GetType(), _ => instance, true);

    /// <summary>
    /// A singleton made by factory on first resolve; the factory runs once.
    /// </summary>
    public static ContainerRegistration CreateSingleton<T>(Func<Container, T> factory) => new(typeof(T), null, c => factory(c)!, true);

    /// <summary>
    /// A service made anew by constructor injection at each resolve.
    /// </summary>
    public static ContainerRegistration CreateTransient<T>() => new(typeof(T), null, null, false);

    /// <summary>
    /// A singleton of service made by constructor injection of implementation; both may be open
    /// generics of the same arity (e.g. typeof(X&lt;&gt;), typeof(XImpl&lt;&gt;)), one instance per closed type.
    /// </summary>
    public static ContainerRegistration CreateSingleton(Type service, Type implementation) => new(service, implementation, null, true);
}
