// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex.Framework.Modelo;

/// <summary>
/// Base of the aggregates: holds the identity given at construction.
/// </summary>
public abstract class EntityBase<TIdentity>
{
    protected EntityBase(TIdentity identity) => Identity = identity;

    public TIdentity Identity { get; }
}

/// <summary>
/// Marks a repository contract.
/// </summary>
public interface Repositorio
{
}
