/*
 * Implementers write their settings into the PatternSettings object passed to SaveTo.
 */
using Artech.Packages.Patterns.Objects;

namespace Jalnora.SELDAZO.Common
{
    public interface ISavePatternSettings
    {
        void SaveTo(PatternSettings cachedPatternSettings);
    }
}
