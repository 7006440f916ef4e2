/*
 * Size property for element height, where the CSS name and the class property name are the same
 * word, height.
 */
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
    public class HeightCfgProperty : SizeCfgProperty
    {
        public override string BaseCssPropertyName
        {
            get
            {
                return "height";
            }
        }

        public override string BaseClassPropertyName
        {
            get
            {
                return "height";
            }
        }
    }
}
