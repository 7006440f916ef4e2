/*
 * Size property for the top margin, with the CSS name margin-top and the class property name
 * margin_top, which uses an underscore.
 */
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
    public class MarginTopCfgProperty : SizeCfgProperty
    {
        public override string BaseCssPropertyName
        {
            get
            {
                return "margin-top";
            }
        }

        public override string BaseClassPropertyName
        {
            get
            {
                return "margin_top";
            }
        }
    }
}
