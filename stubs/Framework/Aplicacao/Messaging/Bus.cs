// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Reflection;
using Solribex.Framework.Dominio.Evento;
using Solribex.Framework.Infraestrutura.DependencyInversion;

namespace Solribex.Framework.Aplicacao.Messaging;

/// <summary>
/// In-process message bus. Send hands a command to the container's CommandHandler for the command's
/// type and answers with its result once the events it published have been handled. An event goes
/// to every EventMessageHandler of its type in the container, then to every handler registered on
/// the bus, in the publisher's thread.
/// </summary>
public sealed class Bus(Container container)
{
    private static readonly ConcurrentDictionary<(Type Command, Type Response), Delegate> dispatchers = new();
    private readonly Container container = container;
    private ImmutableList<Registration> registrations = ImmutableList<Registration>.Empty;

    public async Task<TResponse> Send<TResponse>(Command<TResponse> command, CancellationToken ct = default)
    {
        var dispatch = (Func<Container, Command<TResponse>, EventPublisher, CancellationToken, Task<TResponse>>)dispatchers.GetOrAdd(
            (command.GetType(), typeof(TResponse)),
            key => typeof(Bus).GetMethod(nameof(Dispatch), BindingFlags.NonPublic | BindingFlags.Static)!.MakeGenericMethod(key.Command, key.Response)
                .CreateDelegate<Func<Container, Command<TResponse>, EventPublisher, CancellationToken, Task<TResponse>>>());
        var publisher = new Publisher(this, ct);
        var response = await dispatch(container, command, publisher, ct).ConfigureAwait(false);
        await Task.WhenAll(publisher.Deliveries).ConfigureAwait(false);
        return response;
    }

    /// <summary>
    /// Adds a handler for the events of TEvent; disposing the result removes it.
    /// </summary>
    public IDisposable RegisterEventHandler<TEvent>(EventMessageHandler<TEvent> handler) where TEvent : EventMessage
    {
        var registration = new Registration(this, handler);
        ImmutableInterlocked.Update(ref registrations, list => list.Add(registration));
        return registration;
    }

    private static Task<TResponse> Dispatch<TCommand, TResponse>(Container container, Command<TResponse> command, EventPublisher publisher, CancellationToken ct)
        where TCommand : Command<TResponse> =>
        container.Resolve<CommandHandler<TCommand, TResponse>>().Handle((TCommand)command, publisher, ct);

    private sealed class Registration(Bus bus, object handler) : IDisposable
    {
        public object Handler { get; } = handler;

        public void Dispose() => ImmutableInterlocked.Update(ref bus.registrations, list => list.Remove(this));
    }

    /// <summary>
    /// Publishes for one Send, keeping the handlers' tasks for Send to await.
    /// </summary>
    private sealed class Publisher(Bus bus, CancellationToken ct) : EventPublisher
    {
        public ConcurrentQueue<Task> Deliveries { get; } = new();

        public void Publish<TEvent>(TEvent eventMessage) where TEvent : EventMessage
        {
            var handlers = bus.container.Resolve<IEnumerable<EventMessageHandler<TEvent>>>()
                .Concat(bus.registrations.Select(r => r.Handler).OfType<EventMessageHandler<TEvent>>());
            foreach (var handler in handlers) Deliveries.Enqueue(handler.Handle(eventMessage, ct));
        }
    }
}
