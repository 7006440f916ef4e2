// Stand-in for the host IDE SDK: the module manager: module servers and installing their modules in a model.
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.BL.Framework.Services
{
    public interface IModuleManagerService
    {
        IEnumerable<ModuleServer> ListServers();
        void Install(KBModel model, ModuleInfo module);
    }
}
