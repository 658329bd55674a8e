// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using LiteDB;
using Solribex.Framework.Aplicacao;
using Solribex.Framework.Modelo;

namespace Solribex.Infraestrutura.Collections.Transaction;

/// <summary>
/// Creates units of work over one LiteDatabase's transactions.
/// </summary>
public sealed class LiteUnitOfWorkFactory(LiteDatabase database)
{
    public UnitOfWork Create() => new LiteUnitOfWork(database);

    /// <summary>
    /// A LiteDB transaction: Begin opens it, Commit keeps it, Dispose rolls back one that is still
    /// open; it can Begin again after a Commit. LiteDB binds a transaction to the calling thread, so
    /// Begin completes synchronously and the unit must be used from the thread that began it.
    /// </summary>
    private sealed class LiteUnitOfWork(LiteDatabase database) : UnitOfWork
    {
        private bool open;

        /// <summary>
        /// LiteDB has no IDbTransaction: the repositories write through the thread's transaction.
        /// </summary>
        public WorkContext Context { get; } = new();

        public Task Begin()
        {
            database.BeginTrans();
            open = true;
            return Task.CompletedTask;
        }

        public void Commit()
        {
            database.Commit();
            open = false;
        }

        public void Dispose()
        {
            if (open) database.Rollback();
            open = false;
        }
    }
}
