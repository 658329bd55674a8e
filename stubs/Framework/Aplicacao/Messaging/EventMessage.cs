// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex.Framework.Aplicacao.Messaging;

/// <summary>
/// Base of the events published on the bus.
/// </summary>
[Serializable]
public abstract class EventMessage
{
}

/// <summary>
/// Delivers an event to every handler registered for its type.
/// </summary>
public interface EventPublisher
{
    void Publish<TEvent>(TEvent eventMessage) where TEvent : EventMessage;
}
