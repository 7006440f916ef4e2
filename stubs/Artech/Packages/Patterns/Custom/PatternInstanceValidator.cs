// Stand-in for the host IDE SDK: the validator of a pattern's instances (valid unless the pattern's own says otherwise).
using Artech.Common.Diagnostics;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.Custom
{
    public class PatternInstanceValidator : IPatternValidator
    {
        public virtual bool Validate(PatternInstance instance, OutputMessages output) => true;

        bool IPatternValidator.Validate(PatternBaseData data, OutputMessages output) => Validate((PatternInstance)data, output);
    }
}
