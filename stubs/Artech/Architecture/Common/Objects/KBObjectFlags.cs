// Stand-in for the host IDE SDK: marks set on an object by name while tools work on it (held in memory, not saved).
using System.Collections.Generic;

namespace Artech.Architecture.Common.Objects
{
    public class KBObjectFlags
    {
        private readonly Dictionary<string, object> m_flags = new Dictionary<string, object>();

        public void Set(string name, object value) => m_flags[name] = value;

        /// <summary>The mark's value (default when not set or of another type).</summary>
        public T Get<T>(string name) => m_flags.TryGetValue(name, out object value) && value is T typed ? typed : default(T);
    }
}
