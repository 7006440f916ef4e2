/*
 * Describes the font-style setting as a CfgProperty; Values lists the three keywords it may take.
 */
namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
    public class FontStyleCfgProperty : CfgProperty
    {
        public override string BaseCssPropertyName => "font-style";

        public override string BaseClassPropertyName => "font_style";

        public static readonly string[] Values = new string[]
        {
            "normal",
            "italic",
            "oblique"
        };
    }
}
