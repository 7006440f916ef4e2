/*
 * Configures the CSS border-left-color property as a color setting, reporting the BorderLeftColor
 * type and otherwise reusing ColorCfgProperty's behaviour.
 */
using System;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class BorderLeftColorCfgProperty : ColorCfgProperty
    {
        public BorderLeftColorCfgProperty(string defaultColorName) : base(defaultColorName) { }

        public override CfgPropertyTypes Type { get { return CfgPropertyTypes.BorderLeftColor; } }

        public override string CssPropertyName => "border-left-color";
    }
}
