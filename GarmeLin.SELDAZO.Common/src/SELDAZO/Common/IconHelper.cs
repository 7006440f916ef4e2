using System;
using System.Linq;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using ElementRelativePositionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty;

namespace GarmeLin.SELDAZO.Common
{
    public static class IconHelper
    {
        /// <summary>
        /// Gets the name of the icon from a pattern instance element properties.
        /// </summary>
        /// <param Name="definitionPath">The path of the definition file ("\\Colors").</param>
        /// <param Name="patternInstanceElement">The pattern instance element.</param>
        /// <param Name="isAttribute">Indicates if the element is attribute or variable ("Att","Var").</param>
        /// <param Name="checkRelativePosition">Indicates if th ip should check <see cref="ElementRelativePositionProperty"/>.</param>
        /// <param Name="visibleProperty">Name of the property used to verify visibility.</param>
        /// <param Name="requiredProperty">Name of the property used to verify requirement.</param>
        /// <returns>Icon's name.</returns>
        public static string GetIconFromProperties(string definitionPath, PatternInstanceElement patternInstanceElement, bool isAttribute, bool checkRelativePosition, string visibleProperty, string requiredProperty)
        {
            // Rules are checked in priority order: hidden beats fixed relative position, which
            // beats required. Null means no icon.
            if (!string.IsNullOrEmpty(visibleProperty) && patternInstanceElement.Attributes[visibleProperty] != null)
            {
                // The property value is compared case-insensitively as text, so "False" and
                // "false" both count.
                if (patternInstanceElement.Attributes[visibleProperty].ToString().ToLowerInvariant() == "false")
                {
                    return isAttribute ? "InvisibleAtt" : "InvisibleVar";
                }
            }
            // Elements that are not placed as new and are visible get the no-skip icons, with a
            // required variant.
            if (checkRelativePosition && ElementRelativePositionProperty.Instance.GetValue(patternInstanceElement.Attributes) != ElementRelativePositionEnum.New && ElementRelativePositionProperty.IsVisible(patternInstanceElement) )
            {
                if (!string.IsNullOrEmpty(requiredProperty) && patternInstanceElement.Attributes[requiredProperty] != null)
                {
                    if (patternInstanceElement.Attributes[requiredProperty].ToString().ToLowerInvariant() == "true")
                    {
                        return isAttribute ? "NoSkipRequiredAtt" : "NoSkipRequiredVar";
                    }
                }
                return isAttribute ? "NoSkipAtt" : "NoSkipVar";
            }
            if (!string.IsNullOrEmpty(requiredProperty) && patternInstanceElement.Attributes[requiredProperty] != null)
            {
                if (patternInstanceElement.Attributes[requiredProperty].ToString().ToLowerInvariant() == "true")
                {
                    return isAttribute ? "RequiredAtt" : "RequiredVar";
                }
            }
            return null;
        }
    }
}
