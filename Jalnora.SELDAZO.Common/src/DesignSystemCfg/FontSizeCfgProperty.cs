/*
 * Size property for text size, with the CSS name font-size and the class property name font_size,
 * which uses an underscore.
 */
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
    public class FontSizeCfgProperty : SizeCfgProperty
    {
        public override string BaseCssPropertyName
        {
            get
            {
                return "font-size";
            }
        }

        public override string BaseClassPropertyName
        {
            get
            {
                return "font_size";
            }
        }
    }
}
