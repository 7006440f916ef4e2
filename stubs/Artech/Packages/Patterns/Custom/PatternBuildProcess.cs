// Stand-in for the host IDE SDK: the build steps with nothing of the pattern's own (a pattern overrides the ones it needs).
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.Custom
{
    public class PatternBuildProcess : IPatternBuildProcess
    {
        public virtual bool? ShouldBuild(PatternInstance instance) => null;
        public virtual void BeforeStartBuild(PatternInstance instance) { }
        public virtual void AfterImportResources(PatternInstance instance) { }
        public virtual void BeforeGenerateObject(PatternInstance instance, InstanceObject instanceObject) { }
        public virtual void BeforeSaveObjects(PatternInstance instance, InstanceObjects instanceObjects) { }
        public virtual void AfterSaveObjects(PatternInstance instance, InstanceObjects instanceObjects) { }
        public virtual void UpdateParentObject(KBObject parent, PatternInstance instance) { }
        public virtual void AfterEndBuild(PatternInstance instance) { }
    }
}
