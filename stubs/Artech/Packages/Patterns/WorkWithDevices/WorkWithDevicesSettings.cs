// Stand-in for the host IDE SDK: the Work With Devices settings of a model (one per model, kept in memory).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;

namespace Artech.Packages.Patterns.WorkWithDevices
{
    public class WorkWithDevicesSettings
    {
        private static readonly ConditionalWeakTable<KBModel, WorkWithDevicesSettings> s_byModel = new ConditionalWeakTable<KBModel, WorkWithDevicesSettings>();

        public static WorkWithDevicesSettings Get(KBModel model) => s_byModel.GetValue(model, m => new WorkWithDevicesSettings());

        /// <summary>The target platforms, each with its theme.</summary>
        public List<Platform> Platforms { get; } = new List<Platform>();
    }
}
