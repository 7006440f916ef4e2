/*
 * Offers a combo for CSS vertical-align with top, middle and bottom as values, plus an empty
 * choice; no separate descriptions are supplied.
 */
namespace LanviRa.Utils.DesignSystemCfg
{

    public class AlignVerticalCfgProperty : ComboCfgProperty
    {
        private static string[] m_values => new string[] { "top", "middle", "bottom" };

        public override CfgPropertyTypes Type => CfgPropertyTypes.AlignVertical;
        protected override string[] ItemValues => m_values;
        public override string CssPropertyName => "vertical-align";
        public override bool EmptyItem => true;
    }
}
