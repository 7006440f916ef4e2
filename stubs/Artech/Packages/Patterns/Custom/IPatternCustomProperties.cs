// Stand-in for the host IDE SDK: the properties and resolvers a pattern adds to the elements of a type in its structure.
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;

namespace Artech.Packages.Patterns.Custom
{
    public interface IPatternCustomProperties
    {
        void GetElementProperties(PatternBaseData patternObject, SpecificationType type, PatternElementCustomProperties properties);
        void AddCustomResolvers(PatternBaseData patternObject, SpecificationType type, PropDefinitionCollection props);
    }
}
