// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Framework.Aplicacao.Messaging;

namespace Solribex.Framework.Dominio.Evento;

/// <summary>
/// Handles one kind of published event.
/// </summary>
public interface EventMessageHandler<in TEvent> where TEvent : EventMessage
{
    Task Handle(TEvent notification, CancellationToken cancellationToken);
}
