// Stand-in for the host IDE SDK: the objects a build of a pattern instance generates.
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Artech.Packages.Patterns.Objects
{
    public class InstanceObjects
    {
        public List<InstanceObject> Objects { get; } = new List<InstanceObject>();

        /// <summary>The KB objects made for the objects that were generated.</summary>
        public IEnumerable<KBObject> GeneratedObjects => Objects.Where(o => o.Generate && o.GeneratedObject != null).Select(o => o.GeneratedObject).ToList();
    }
}
