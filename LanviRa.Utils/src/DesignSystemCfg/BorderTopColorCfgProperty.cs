/*
 * Color property for CSS border-top-color, passing the given default color variable name to the
 * ColorCfgProperty base.
 */
namespace LanviRa.Utils.DesignSystemCfg
{

    public class BorderTopColorCfgProperty : ColorCfgProperty
    {
        public override CfgPropertyTypes Type => CfgPropertyTypes.BorderTopColor;
        public override string CssPropertyName => "border-top-color";

        public BorderTopColorCfgProperty(string defaultColorName) : base(defaultColorName) { }
    }
}
