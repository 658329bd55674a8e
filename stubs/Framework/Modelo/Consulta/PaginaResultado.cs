// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex.Framework.Modelo.Consulta;

/// <summary>
/// One page of results: its items, its number and whether it is the last one.
/// </summary>
public class PaginaResultado<T>
{
    public PaginaResultado(ReadOnlyMemory<T> itens, int numeroPagina, bool ultimaPagina)
    {
        Itens = itens;
        NumeroPagina = numeroPagina;
        UltimaPagina = ultimaPagina;
    }

    public ReadOnlyMemory<T> Itens { get; }

    public int NumeroPagina { get; }

    public bool UltimaPagina { get; }
}

public static class ColecaoExtensions
{
    public static ReadOnlyMemory<T> ToMemory<T>(this IEnumerable<T> items) => items.ToArray();

    /// <summary>
    /// Converts every item, keeping length and order.
    /// </summary>
    public static ReadOnlyMemory<TOut> ConvertAll<TIn, TOut>(this ReadOnlyMemory<TIn> items, Func<TIn, TOut> converter)
    {
        var result = new TOut[items.Length];
        var span = items.Span;
        for (var i = 0; i < span.Length; i++)
            result[i] = converter(span[i]);
        return result;
    }
}
