using System;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Definition;
namespace SELDAZO.Patterns.FendaVio
{
    /// <summary>
    /// Gives access to the pattern objects of the FendaVio definition. Each access looks the
    /// definition up again and throws if either the definition or the object is missing.
    /// </summary>
    public static class FendaVioObject
    {
        public static PatternObject K2BMultiLevelMenuLoader { get { return GetPatternObject("K2BMultiLevelMenuLoader"); } }
        public static PatternObject K2BMultiLevelMenuPersisted { get { return GetPatternObject("K2BMultiLevelMenuPersisted"); } }
        public static PatternObject K2BListAllMenus { get { return GetPatternObject("K2BListAllMenus"); } }
        public static PatternObject K2BListAllStaticMenus { get { return GetPatternObject("K2BListAllStaticMenus"); } }

        /// <summary>
        /// Throws instead of returning null, so callers never receive a missing definition.
        /// </summary>
        private static PatternDefinition PatternDefinition { get { PatternDefinition def = PatternEngine.GetPatternDefinition(new Guid("ce7b18b7-b5b0-4b27-8c21-b77743938ddf")); if (def == null) throw new PatternDefinitionException(string.Format("Pattern definition '{0}' not found.", "FendaVio")); return def; } }

        private static PatternObject GetPatternObject(string id)
        {
            PatternObject obj = PatternDefinition.GetPatternObject(id); if (obj == null) throw new PatternDefinitionException(string.Format("Object '{0}' not found in definition of pattern '{1}'", id, "FendaVio")); return obj;
        }
    }
}
