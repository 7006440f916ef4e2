// Stand-in for the host IDE SDK: the objects that take part in event topics; raising a topic calls each method marked with [EventSubscription(topic)].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace Artech.Architecture.Common.Events
{
    public class EventParticipants
    {
        private readonly List<object> m_participants = new List<object>();

        public void Participate(object participant)
        {
            if (participant != null && !m_participants.Contains(participant))
                m_participants.Add(participant);
        }

        public void Leave(object participant) => m_participants.Remove(participant);

        public void Raise(string topic, object sender, EventArgs args)
        {
            foreach (object p in m_participants.ToList())
                foreach (MethodInfo m in p.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.GetCustomAttributes(typeof(EventSubscriptionAttribute), true).Cast<EventSubscriptionAttribute>().Any(a => a.Topic == topic)
                        && m.GetParameters().Length == 2 && m.GetParameters()[1].ParameterType.IsInstanceOfType(args))
                        try
                        {
                            m.Invoke(p, new object[] { sender, args });
                        }
                        catch (TargetInvocationException e)
                        {
                            // A handler's own exception (e.g. a ValidationException that stops a save) reaches the raiser as it was thrown.
                            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        }
        }
    }
}
