// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Validation;

namespace Solribex.Dominio.CasosDeUso.ModuloCapacidade;

/// <summary>
/// Converts a device identity from its message form to its model form.
/// </summary>
public static class AdaptadorDispositivo
{
    /// <summary>
    /// The model knows a device by its serial number.
    /// </summary>
    public static string CriarModelo(this IdentidadeDispositivo dado)
    {
        Requires.NotNull(dado);
        return dado.NumeroSerie;
    }
}
