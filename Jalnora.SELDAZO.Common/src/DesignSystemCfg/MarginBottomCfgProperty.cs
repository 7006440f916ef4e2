/*
 * Size property for the bottom margin, with the CSS name margin-bottom and the class property name
 * margin_bottom, which uses an underscore.
 */
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
    public class MarginBottomCfgProperty : SizeCfgProperty
    {
        public override string BaseCssPropertyName
        {
            get
            {
                return "margin-bottom";
            }
        }

        public override string BaseClassPropertyName
        {
            get
            {
                return "margin_bottom";
            }
        }
    }
}
