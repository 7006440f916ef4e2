// Stand-in for the host IDE SDK: the validator of a pattern's settings (valid unless the pattern's own says otherwise).
using Artech.Common.Diagnostics;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.Custom
{
    public class PatternSettingsValidator : IPatternValidator
    {
        public virtual bool Validate(PatternSettings instance, OutputMessages output) => true;

        bool IPatternValidator.Validate(PatternBaseData data, OutputMessages output) => Validate((PatternSettings)data, output);
    }
}
