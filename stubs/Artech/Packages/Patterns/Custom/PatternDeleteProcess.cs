// Stand-in for the host IDE SDK: the delete step with nothing of the pattern's own.
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.Custom
{
    public class PatternDeleteProcess : IPatternDeleteProcess
    {
        public virtual void UpdateParentObject(KBObject parent, PatternInstance instance) { }
    }
}
