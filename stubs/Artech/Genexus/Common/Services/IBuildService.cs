// Stand-in for the host IDE SDK: the IDE's build service (build one object, build all, rebuild all).
using Artech.Udm.Framework;

namespace Artech.Genexus.Common.Services
{
    public interface IBuildService
    {
        bool IsBuilding { get; }

        void Run(EntityKey objectKey);

        void BuildAll();

        void RebuildAll();
    }
}
