// Stand-in for the host IDE SDK: a compiled template of a pattern: the class that writes the content of a part of an
// object the pattern generates (named by the part's generator= in the definition, in place of a template file).
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns
{
    public interface IPatternTemplate
    {
        /// <summary>The content of the part (by its name, e.g. Procedure) of the object generated for the instance object.</summary>
        string Generate(InstanceObject instanceObject, string partName);
    }
}
