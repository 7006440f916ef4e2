// Stand-in for the host IDE SDK: a pattern's entry class. The host creates it for the pattern's definition, runs
// Initialize, and asks it for the services that apply, check, convert and edit the pattern's instances (null: none).
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;

namespace Artech.Packages.Patterns
{
    public abstract class PatternImplementation
    {
        public virtual void Initialize() { }

        /// <summary>Run instead of Initialize's UI part when the host works without a UI on a model.</summary>
        public virtual void InitializeBatch(KBModel model) { }

        public virtual IPatternBuildProcess GetBuildProcess() => new PatternBuildProcess();
        public virtual IPatternDeleteProcess GetDeleteProcess() => new PatternDeleteProcess();
        public virtual IDefaultInstanceGenerator GetInstanceGenerator() => new DefaultInstanceGenerator();
        public virtual IPatternImportHelper GetImportHelper() => null;
        public virtual IPatternValidator GetInstanceValidator() => null;
        public virtual IPatternValidator GetSettingsValidator() => null;
        public virtual IPatternVersionAdapter GetSettingsVersionAdapter() => null;
        public virtual IPatternVersionAdapter GetInstanceVersionAdapter() => null;
        public virtual IPatternCustomTypeSupport GetCustomTypeSupport() => null;
        public virtual IPatternEditorHelper GetInstanceEditorHelper() => null;
        public virtual IPatternCustomProperties GetCustomProperties() => null;
    }
}
