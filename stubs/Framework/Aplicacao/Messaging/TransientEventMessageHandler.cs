// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Framework.Dominio.Evento;

namespace Solribex.Framework.Aplicacao.Messaging;

/// <summary>
/// An event handler made from a delegate, to be registered on the Bus for a while.
/// </summary>
public sealed class TransientEventMessageHandler<TEvent>(Func<TEvent, CancellationToken, Task> handle) : EventMessageHandler<TEvent>
    where TEvent : EventMessage
{
    public Task Handle(TEvent notification, CancellationToken cancellationToken) => handle(notification, cancellationToken);
}
