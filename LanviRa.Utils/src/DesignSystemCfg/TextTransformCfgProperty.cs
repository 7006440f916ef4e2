/*
 * A text-transform configuration property that accepts an empty value or one of four exact
 * lowercase keywords. Because matching is case-sensitive, "Uppercase" is rejected.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
    public class TextTransformCfgProperty : CfgProperty
    {
        public static readonly string[] Values = new[] { "none", "uppercase", "lowercase", "capitalize" };

        public override CfgPropertyTypes Type { get { return CfgPropertyTypes.TextTransform; } }

        public override string CssPropertyName
        {
            get { return "text-transform"; }
        }
        public override bool IsValidValue(string value)
        {
            return string.IsNullOrEmpty(value) || System.Linq.Enumerable.Contains(Values, value);
        }
    }
}
