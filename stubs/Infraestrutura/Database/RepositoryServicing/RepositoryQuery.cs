// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Framework.Modelo;
using Solribex.Infraestrutura.Database.Sql;

namespace Solribex.Infraestrutura.Database.RepositoryServicing;

/// <summary>
/// One prepared repository operation: Execute runs it for a request in the context's unit of work
/// (or in one of its own without a context).
/// </summary>
public sealed class RepositoryQuery<TRequest, TResult>(Func<TRequest, WorkContext?, Task<TResult>> execute)
{
    public Task<TResult> Execute(TRequest request, WorkContext? context = null) => execute(request, context);
}

/// <summary>
/// A page of the rows matching criteria: page numbers start at 0; rows are sorted by the sort
/// column, or by the table's key when the sort is null.
/// </summary>
public sealed record FindAllWithCriteriaRequest(MatchCriteriaCollection Criteria, SortCriteria? Sort, int NumeroPagina, int TamanhoPagina);

/// <summary>
/// Counts the rows matching criteria.
/// </summary>
public sealed record CountAllByCriteriaRequest(MatchCriteriaCollection Criteria);
