// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Framework.Modelo.Consulta;
using Solribex.Infraestrutura.Database.RepositoryServicing;

namespace Solribex.Dominio.Infraestrutura.BancoDados.Estrutura;

public static class AdaptadorPaginacao
{
    /// <summary>
    /// Turns a find-all query (the page's rows plus the first row of the next page when there is
    /// one) into one giving the page with its number and whether it is the last.
    /// </summary>
    public static RepositoryQuery<FindAllWithCriteriaRequest, PaginaResultado<T>> ConverteParaPaginacao<T>(
        this RepositoryQuery<FindAllWithCriteriaRequest, IReadOnlyList<T>> query)
        => new(async (request, context) =>
        {
            var itens = await query.Execute(request, context).NoSync();
            return new PaginaResultado<T>(itens.Take(request.TamanhoPagina).ToMemory(), request.NumeroPagina, itens.Count <= request.TamanhoPagina);
        });
}
