// Stand-in for the host IDE SDK: the definition of a user control: its properties and events.
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Objects
{
    public class UserControlDefinition : PropertiesObject
    {
        public List<string> Events { get; } = new List<string>();

        public IEnumerable<UserControlEvent> GetEvents() => Events.Select(e => new UserControlEvent(e)).ToList();
    }
}
