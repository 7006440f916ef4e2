// Stand-in for the host IDE SDK: an event an external object declares, with its parameters.
using System.Collections.Generic;

namespace Artech.Genexus.Common.Objects
{
    public class ExternalObjectEvent
    {
        public ExternalObjectEvent(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public List<string> Parameters { get; } = new List<string>();
    }
}
