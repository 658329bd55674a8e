// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using System.Data.Common;
using Solribex.Framework.Aplicacao;
using Solribex.Framework.Modelo;
using Solribex.Infraestrutura.Database.Sql;

namespace Solribex.Infraestrutura.Database.DataAccess;

/// <summary>
/// Opens the connections of one database and its units of work. A repository call given no unit
/// of work (no context, or a context without a transaction) runs in a unit of work of its own,
/// committed when the call ends.
/// </summary>
public sealed class ConnectionManager(Func<DbConnection> createConnection) : UnitOfWorkFactory
{
    public async Task<DbConnection> Open(CancellationToken cancellationToken = default)
    {
        var connection = createConnection();
        await connection.OpenAsync(cancellationToken).NoSync();
        return connection;
    }

    public UnitOfWork Create(CancellationToken cancellationToken = default) => new DatabaseUnitOfWork(this, cancellationToken);

    /// <summary>
    /// Runs work in the context's transaction, or in a unit of work of its own without one.
    /// </summary>
    public async Task<T> Run<T>(WorkContext? context, Func<DbCommandProvider, Task<T>> work)
    {
        if (context.TryGetDbCommandProvider() is { } provider)
            return await work(provider).NoSync();

        using var unitOfWork = Create(context.GetWorkCanceledOrDefault());
        await unitOfWork.Begin().NoSync();
        var result = await work(new DbCommandProvider(unitOfWork.Context)).NoSync();
        unitOfWork.Commit();
        return result;
    }

    public Task Run(WorkContext? context, Func<DbCommandProvider, Task> work)
        => Run(context, async provider =>
        {
            await work(provider).NoSync();
            return true;
        });
}

/// <summary>
/// A database transaction on a connection of its own: Begin opens the connection (once) and a
/// transaction, Commit commits it, and Dispose rolls back what was not committed and closes the
/// connection. It can Begin again after a Commit.
/// </summary>
internal sealed class DatabaseUnitOfWork(ConnectionManager connections, CancellationToken workCanceled) : UnitOfWork
{
    private DbConnection? connection;
    private DbTransaction? transaction;

    public WorkContext Context { get; private set; } = new(null, workCanceled);

    public async Task Begin()
    {
        connection ??= await connections.Open(workCanceled).NoSync();
        transaction = await connection.BeginTransactionAsync(workCanceled).ConfigureAwait(false);
        Context = new WorkContext(transaction, workCanceled);
    }

    public void Commit()
    {
        transaction!.Commit();
        End();
    }

    public void Dispose()
    {
        End();
        connection?.Dispose();
        connection = null;
    }

    private void End()
    {
        transaction?.Dispose();
        transaction = null;
        Context = new WorkContext(null, workCanceled);
    }
}
