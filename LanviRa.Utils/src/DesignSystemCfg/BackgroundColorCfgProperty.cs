/*
 * Binds CSS background-color to the colors token set, taking its default color variable name from
 * the caller.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
    public class BackgroundColorCfgProperty : ColorCfgProperty
    {
        public override CfgPropertyTypes Type => CfgPropertyTypes.BackgroundColor;
        public override string CssPropertyName => "background-color";

        public BackgroundColorCfgProperty(string defaultColorName) : base(defaultColorName) { }
    }
}
