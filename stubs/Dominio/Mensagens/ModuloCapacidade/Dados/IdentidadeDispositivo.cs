// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;

/// <summary>
/// Identity of a device that sends requests, by its serial number; equal serial numbers are the
/// same device.
/// </summary>
[Serializable]
public sealed record IdentidadeDispositivo(string NumeroSerie)
{
    /// <summary>
    /// The server itself, the requester of the commands this program sends.
    /// </summary>
    public static readonly IdentidadeDispositivo Servidor = new(nameof(Servidor));
}
