/*
 * Color property for CSS border-bottom-color, passing the given default color variable name to the
 * ColorCfgProperty base.
 */
namespace LanviRa.Utils.DesignSystemCfg
{

    public class BorderBottomColorCfgProperty : ColorCfgProperty
    {
        public override CfgPropertyTypes Type => CfgPropertyTypes.BorderBottomColor;
        public override string CssPropertyName => "border-bottom-color";

        public BorderBottomColorCfgProperty(string defaultColorName) : base(defaultColorName) { }
    }
}
