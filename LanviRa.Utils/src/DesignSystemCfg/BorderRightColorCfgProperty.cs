/*
 * Configures the CSS border-right-color property as a color setting, reporting the
 * BorderRightColor type and otherwise reusing ColorCfgProperty's behaviour.
 */
using System;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class BorderRightColorCfgProperty : ColorCfgProperty
    {
        public BorderRightColorCfgProperty(string defaultColorName) : base(defaultColorName) { }

        public override CfgPropertyTypes Type { get { return CfgPropertyTypes.BorderRightColor; } }

        public override string CssPropertyName => "border-right-color";
    }
}
