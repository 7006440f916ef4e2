/*
 * Offers a three-choice combo for CSS align-items, pairing each flex value with a top, middle or
 * bottom label and allowing an empty choice.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
    public class AlignItemsVerticalCfgProperty : ComboCfgProperty
    {
        private static string[] m_values => new string[] { "flex-start", "center", "flex-end" };
        private static string[] m_descriptions => new string[] { "top", "middle", "bottom" };

        public override CfgPropertyTypes Type => CfgPropertyTypes.AlignItemsVertical;
        protected override string[] ItemValues => m_values;
        protected override string[] ItemDescriptions => m_descriptions;
        public override string CssPropertyName => "align-items";

        /// <summary>
        /// Being custom, its ClassPropertyName is CustomPropertyName instead of the converted CSS
        /// name.
        /// </summary>
        public override bool IsCustomProperty => true;

        public override bool EmptyItem => true;
    }
}
