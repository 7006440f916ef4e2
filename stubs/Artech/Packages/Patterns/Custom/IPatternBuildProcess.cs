// Stand-in for the host IDE SDK: the steps of a pattern instance's build that the pattern takes part in.
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.Custom
{
    public interface IPatternBuildProcess
    {
        /// <summary>Whether the instance is to be built; null leaves it to the host (build).</summary>
        bool? ShouldBuild(PatternInstance instance);
        void BeforeStartBuild(PatternInstance instance);
        void AfterImportResources(PatternInstance instance);
        void BeforeGenerateObject(PatternInstance instance, InstanceObject instanceObject);
        void BeforeSaveObjects(PatternInstance instance, InstanceObjects instanceObjects);
        void AfterSaveObjects(PatternInstance instance, InstanceObjects instanceObjects);
        void UpdateParentObject(KBObject parent, PatternInstance instance);
        void AfterEndBuild(PatternInstance instance);
    }
}
