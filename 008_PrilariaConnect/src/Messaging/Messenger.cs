/*
 * Routes messages by their exact type: Register stores a recipient, the message type and its
 * handler, Unregister drops each entry of a recipient, and Send calls every handler registered for
 * that type; Default is one shared instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prilaria.Connect.Messaging
{
    /// <summary>
    /// Nachrichtenvermittlung zwischen Views und dem COM-Objekt: Empfänger melden sich je Nachrichtentyp an,
    /// Send ruft alle Empfänger dieses Typs.
    /// </summary>
    public class Messenger
    {
        public static Messenger Default { get; } = new Messenger();

        private readonly List<Tuple<object, Type, Delegate>> _empfaenger = new List<Tuple<object, Type, Delegate>>();

        public void Register<T>(object recipient, Action<T> action)
        {
            lock (_empfaenger)
            {
                _empfaenger.Add(Tuple.Create(recipient, typeof(T), (Delegate)action));
            }
        }

        public void Unregister(object recipient)
        {
            lock (_empfaenger)
            {
                // Matches by reference, so all registrations of that recipient go at once.
                _empfaenger.RemoveAll(e => e.Item1 == recipient);
            }
        }

        public void Send<T>(T message)
        {
            List<Action<T>> aktionen;
            lock (_empfaenger)
            {
                // Only an exact type match counts; the handlers are copied under the lock so they
                // run unlocked and may register or unregister.
                aktionen = _empfaenger.Where(e => e.Item2 == typeof(T)).Select(e => (Action<T>)e.Item3).ToList();
            }

            foreach (var aktion in aktionen)
            {
                aktion(message);
            }
        }
    }
}
