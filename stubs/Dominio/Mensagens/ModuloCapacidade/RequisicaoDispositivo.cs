// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using System.Runtime.Serialization;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Validation;

namespace Solribex.Dominio.Mensagens.ModuloCapacidade;

/// <summary>
/// Base of the commands a device sends: carries the requesting device, also through the
/// ISerializable pattern.
/// </summary>
[Serializable]
public abstract class RequisicaoDispositivo : ISerializable
{
    /// <summary>
    /// For serializers that build the type before filling it.
    /// </summary>
    protected RequisicaoDispositivo() => Solicitante = new(string.Empty);

    protected RequisicaoDispositivo(IdentidadeDispositivo solicitante)
    {
        Requires.NotNull(solicitante);
        Solicitante = solicitante;
    }

    protected RequisicaoDispositivo(SerializationInfo info, StreamingContext context) =>
        Solicitante = new(info.GetNotNullValue<string>(nameof(Solicitante)));

    public IdentidadeDispositivo Solicitante { get; }

    protected virtual void GetObjectData(SerializationInfo info, StreamingContext context) =>
        info.AddValue<string>(nameof(Solicitante), Solicitante.NumeroSerie);

    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) => GetObjectData(info, context);
}
