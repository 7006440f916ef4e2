// Stand-in for the host IDE SDK: the build service; the stand-in has no generator to run, so it keeps the builds
// asked of it, in order ("Build <key>", "BuildAll", "RebuildAll"), for the host to report.
using System.Collections.Generic;
using Artech.Udm.Framework;

namespace Artech.Genexus.Common.Services
{
    public class BuildService : IBuildService
    {
        public List<string> Requests { get; } = new List<string>();

        public bool IsBuilding => false;

        public void Run(EntityKey objectKey) => Requests.Add("Build " + objectKey);

        public void BuildAll() => Requests.Add("BuildAll");

        public void RebuildAll() => Requests.Add("RebuildAll");
    }
}
