/*
 * Describes the vertical-align setting as a CfgProperty; Values lists the three positions a caller
 * may offer for it.
 */
namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
    public class AlignVerticalCfgProperty : CfgProperty
    {
        public override string BaseCssPropertyName => "vertical-align";

        public override string BaseClassPropertyName => "vertical_align";

        public static readonly string[] Values = new string[]
        {
            "top",
            "middle",
            "bottom"
        };
    }
}
