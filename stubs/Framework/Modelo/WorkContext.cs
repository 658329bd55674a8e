// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using System.Data;

namespace Solribex.Framework.Modelo;

/// <summary>
/// The context of one unit of work, handed to every repository call: the database transaction the
/// work runs in (none for stores without one, such as LiteDB) and the token that cancels the work.
/// </summary>
public class WorkContext
{
    public WorkContext(IDbTransaction? transaction = null, CancellationToken workCanceled = default)
    {
        Transaction = transaction;
        WorkCanceled = workCanceled;
    }

    public IDbTransaction? Transaction { get; }

    public CancellationToken WorkCanceled { get; }
}
