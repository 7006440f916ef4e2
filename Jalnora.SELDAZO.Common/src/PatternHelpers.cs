/*
 * Navigation helpers over the pattern instance element tree that match elements by their Type
 * string and return null when nothing matches.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns.Objects;
using System.Linq;

namespace Jalnora.SELDAZO.Common
{
    public static class PatternHelpers
    {

      
        public static PatternInstanceElement GetAncestor(this PatternInstanceElement element, string parentType)
        {
            // The search starts at the parent, so the element itself is never returned.
            PatternInstanceElement result = element.Parent;
            while (result != null && result.Type != parentType)
            {
                result = result.Parent;
            }

            return result;
        }

        public static PatternInstanceElement GetSibling(this PatternInstanceElement element, string siblingType)
        {
            // Takes the first child of the parent with that type, which can be the element itself.
            return element?.Parent?.Children?.FirstOrDefault(x => x.Type == siblingType);
        }

        public static PatternInstanceElement GetChild(this PatternInstanceElement element, string childType)
        {
            // Only direct children are searched, not deeper levels.
            return element?.Children?.FirstOrDefault(x => x.Type == childType);
        }

    }
}
