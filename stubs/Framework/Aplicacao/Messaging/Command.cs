// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex.Framework.Aplicacao.Messaging;

/// <summary>
/// A request sent over the bus to the one handler registered for it, answered with TResult.
/// </summary>
public interface Command<TResult>
{
}

/// <summary>
/// Handles one kind of command; it may publish events through the publisher it is given.
/// </summary>
public interface CommandHandler<in TCommand, TResult> where TCommand : Command<TResult>
{
    Task<TResult> Handle(TCommand request, EventPublisher eventPublisher, CancellationToken cancellationToken);
}
