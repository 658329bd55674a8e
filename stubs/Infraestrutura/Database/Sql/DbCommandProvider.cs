// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using System.Data.Common;
using Solribex.Framework.Modelo;
using Solribex.Infraestrutura.Database.DataTransfer;

namespace Solribex.Infraestrutura.Database.Sql;

/// <summary>
/// Creates commands enlisted in the transaction of one unit of work.
/// </summary>
public sealed class DbCommandProvider
{
    private readonly DbTransaction transaction;

    public DbCommandProvider(WorkContext context)
    {
        Context = context;
        transaction = (DbTransaction)context.Transaction!;
    }

    public WorkContext Context { get; }

    public DbCommand CreateCommand(string sql, IEnumerable<DbParameterDefinition>? parameters = null)
    {
        var command = transaction.Connection!.CreateCommand();
        command.Transaction = transaction;
        command.CommandText = sql;
        foreach (var definition in parameters ?? [])
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = definition.Name;
            parameter.Value = definition.Value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }
        return command;
    }
}

/// <summary>
/// Null-safe readers of an optional work context.
/// </summary>
public static class WorkContextExtensions
{
    /// <summary>
    /// The command provider of the context's transaction; null without a context or a transaction.
    /// </summary>
    public static DbCommandProvider? TryGetDbCommandProvider(this WorkContext? context)
        => context?.Transaction is DbTransaction ? new DbCommandProvider(context) : null;

    public static CancellationToken GetWorkCanceledOrDefault(this WorkContext? context)
        => context?.WorkCanceled ?? default;
}
