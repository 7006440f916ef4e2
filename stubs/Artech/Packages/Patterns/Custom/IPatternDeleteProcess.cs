// Stand-in for the host IDE SDK: what a pattern does when one of its instances is deleted.
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.Custom
{
    public interface IPatternDeleteProcess
    {
        /// <summary>Takes the instance's traces out of the object it was applied to.</summary>
        void UpdateParentObject(KBObject parent, PatternInstance instance);
    }
}
