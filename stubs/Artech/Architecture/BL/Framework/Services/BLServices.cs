// Stand-in for the host IDE SDK: the business-logic services of the IDE.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;

namespace Artech.Architecture.BL.Framework.Services
{
    public static class BLServices
    {
        public static IKnowledgeManagerService KnowledgeManager { get; set; } = new KnowledgeManagerService();
        public static IModuleManagerService ModuleManager { get; set; } = new ModuleManagerService();
    }
}
