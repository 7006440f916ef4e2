/*
 * Base for properties whose values are colors: it ties them to the colors token set and builds
 * their option store over the color-variant and base-color option definitions, so value lookups
 * depend on those options.
 */
using System.Collections.Generic;

namespace LanviRa.Utils.DesignSystemCfg
{
    public abstract class ColorCfgProperty : CfgProperty
    {
        public ColorCfgProperty(string defaultColorName) : base(defaultColorName) { }

        public override string TokenSet
        {
            get
            {
                return TokenSets.Colors;
            }
        }
        protected override DesignSystemOption GetDesignSystemOption()
        {
            return new DesignSystemOption(this, new DesignSystemOptions.Definition[] { DesignSystemOptions.Definitions.ColorVariant, DesignSystemOptions.Definitions.BaseColor });
        }

        /// <summary>
        /// Falls back to an empty string when the matching variant holds a null value.
        /// </summary>
        public string GetHtmlColor(List<DesignSystemOptions.Value> activeDsoValues) => GetOptionValue(activeDsoValues).Value ?? string.Empty;
    }
}
