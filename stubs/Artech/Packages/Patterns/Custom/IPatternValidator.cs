// Stand-in for the host IDE SDK: checks a pattern instance or settings object before it is built or saved.
using Artech.Common.Diagnostics;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.Custom
{
    public interface IPatternValidator
    {
        /// <summary>False (with the reasons in the output) when the object is not valid.</summary>
        bool Validate(PatternBaseData data, OutputMessages output);
    }
}
