// Stand-in for the host IDE SDK: the module manager held in memory: the servers the host registers and the modules installed per model.
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.BL.Framework.Services
{
    public class ModuleManagerService : IModuleManagerService
    {
        private readonly Dictionary<KBModel, List<ModuleInfo>> m_installed = new Dictionary<KBModel, List<ModuleInfo>>();

        public List<ModuleServer> Servers { get; } = new List<ModuleServer>();

        public IEnumerable<ModuleServer> ListServers() => Servers.ToList();

        public void Install(KBModel model, ModuleInfo module)
        {
            if (!m_installed.TryGetValue(model, out List<ModuleInfo> modules))
                m_installed[model] = modules = new List<ModuleInfo>();
            modules.Add(module);
        }
    }
}
