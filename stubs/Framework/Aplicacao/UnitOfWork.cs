// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Framework.Modelo;

namespace Solribex.Framework.Aplicacao;

/// <summary>
/// One unit of work: Begin starts it, Context is handed to the repositories, Commit keeps what was
/// done, and Dispose rolls back what was not committed. It can Begin again after a Commit.
/// </summary>
public interface UnitOfWork : IDisposable
{
    WorkContext Context { get; }

    Task Begin();

    void Commit();
}

/// <summary>
/// Creates the units of work of one store.
/// </summary>
public interface UnitOfWorkFactory
{
    UnitOfWork Create(CancellationToken cancellationToken = default);
}
