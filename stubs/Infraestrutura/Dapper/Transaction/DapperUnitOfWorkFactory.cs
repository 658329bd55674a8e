// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using System.Data.Common;
using Microsoft.Data.Sqlite;
using Solribex.Framework.Aplicacao;
using Solribex.Framework.Modelo;

namespace Solribex.Infraestrutura.Dapper.Transaction;

/// <summary>
/// Creates units of work over transactions of the one connection the Dapper repositories use.
/// </summary>
public sealed class DapperUnitOfWorkFactory(SqliteConnection connection) : UnitOfWorkFactory
{
    public UnitOfWork Create(CancellationToken cancellationToken = default) => new DapperUnitOfWork(connection, cancellationToken);
}

/// <summary>
/// A SqliteTransaction of the connection: Begin starts it (after a Commit, a new one), Context
/// carries it to the repositories, and Dispose rolls back what was not committed.
/// </summary>
public sealed class DapperUnitOfWork(SqliteConnection connection, CancellationToken workCanceled) : UnitOfWork
{
    private WorkContext? context;

    public WorkContext Context => context ?? throw new InvalidOperationException("The unit of work has not begun.");

    public Task Begin()
    {
        context?.Transaction?.Dispose();
        context = new WorkContext(connection.BeginTransaction(), workCanceled);
        return Task.CompletedTask;
    }

    public void Commit() => Context.Transaction!.Commit();

    public void Dispose()
    {
        context?.Transaction?.Dispose();
        context = null;
    }
}

public static class WorkContextExtensions
{
    /// <summary>The database transaction the context carries; null without a context or a transaction.</summary>
    public static DbTransaction? AsDbTransaction(this WorkContext? context) => (DbTransaction?)context?.Transaction;
}
