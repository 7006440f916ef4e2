/*
 * Resolves pattern objects by id from the pattern definition named RaltaVio, repeating both
 * lookups on every access, and throws PatternDefinitionException instead of returning null when
 * the definition or the object is missing.
 */
using System;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Definition;

namespace GarmeLin.RaltaVio
{
    public static class RaltaVioObject
    {
        private const string PatternName = "RaltaVio";

        /// <summary>
        /// Each read resolves the object again rather than returning a stored instance.
        /// </summary>
        public static PatternObject Prompt { get { return GetPatternObject("Prompt"); } }

        private static PatternDefinition PatternDefinition
        {
            get
            {
                PatternDefinition patternDefinition = PatternEngine.GetPatternDefinition(PatternName);

                if (patternDefinition == null)
                {
                    throw new PatternDefinitionException(String.Format("Pattern definition '{0}' not found.", PatternName));
                }

                return patternDefinition;
            }
        }

        private static PatternObject GetPatternObject(string id)
        {
            PatternObject patternObject = PatternDefinition.GetPatternObject(id);

            if (patternObject == null)
            {
                throw new PatternDefinitionException(String.Format("Object '{0}' not found in definition of pattern '{1}'", id, PatternName));
            }

            return patternObject;
        }
    }
}
