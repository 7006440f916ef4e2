// Stand-in for the host IDE SDK: a module server and the modules it offers.
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.BL.Framework.Services
{
    public class ModuleServer
    {
        public ModuleServer(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public List<ModuleInfo> Modules { get; } = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> List() => Modules.ToList();
    }
}
