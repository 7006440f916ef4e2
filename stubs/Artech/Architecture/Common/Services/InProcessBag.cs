// Stand-in for the host IDE SDK: named bags of values shared inside the IDE process.
using System.Collections.Generic;

namespace Artech.Architecture.Common.Services
{
    public static class InProcessBag
    {
        private static readonly Dictionary<string, IDictionary<string, object>> s_bags = new Dictionary<string, IDictionary<string, object>>();

        public static IDictionary<string, object> GetBag(string name)
        {
            lock (s_bags)
            {
                if (!s_bags.TryGetValue(name, out var bag))
                    s_bags[name] = bag = new Dictionary<string, object>();
                return bag;
            }
        }
    }
}
