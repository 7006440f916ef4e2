// Stand-in for the host IDE's event broker (Microsoft.Practices.CompositeUI, shipped with the IDE): marks a method that handles a named event topic.
using System;

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic)
        {
            Topic = topic;
        }

        public string Topic { get; }
    }
}
