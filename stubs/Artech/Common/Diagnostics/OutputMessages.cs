// Stand-in for the host IDE SDK: a list of output messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Diagnostics
{
    public class OutputMessages : IOutputMessages
    {
        private readonly List<BaseMessage> m_messages = new List<BaseMessage>();

        public void Add(BaseMessage message) => m_messages.Add(message);

        public void AddRange(IEnumerable<BaseMessage> messages) => m_messages.AddRange(messages);

        public void Clear() => m_messages.Clear();

        public int Count => m_messages.Count;

        public bool HasErrors => m_messages.Any(m => m.Level == MessageLevel.Error);

        public IEnumerable<BaseMessage> Errors => m_messages.Where(m => m.Level == MessageLevel.Error);

        public IEnumerator<BaseMessage> GetEnumerator() => m_messages.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
