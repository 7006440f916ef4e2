/*
 * Describes the font-weight setting; Values offers only normal and bold, with no numeric weights.
 */
namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
    public class FontWeightCfgProperty : CfgProperty
    {
        public override string BaseCssPropertyName => "font-weight";

        public override string BaseClassPropertyName => "font_weight";

        public static readonly string[] Values = new string[]
        {
            "normal",
            "bold"
        };
    }
}
