using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace DeepL.Utilities.Events
{
    public interface IEventPublisher
    {
        void Publish<T>(T @event) where T : notnull;
    }

    /// <summary>
    /// Hands each event to those who observe events of its type.
    /// </summary>
    internal class EventPublisher : IEventPublisher
    {
        private readonly Subject<object> events = new();

        public void Publish<T>(T @event) where T : notnull => events.OnNext(@event);

        public IObservable<T> Observe<T>() => events.OfType<T>();
    }
}
