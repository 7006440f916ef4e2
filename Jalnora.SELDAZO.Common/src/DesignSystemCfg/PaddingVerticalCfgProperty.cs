/*
 * Vertical padding, stored under padding-top, with padding-bottom listed as a property that takes
 * the same value.
 */
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
    public class PaddingVerticalCfgProperty : SizeCfgProperty
    {
        public override string BaseCssPropertyName => "padding-top";
        public override string BaseClassPropertyName => "padding_top";
        public override IEnumerable<(string, string)> SameValueProperties
        {
            get
            {
                // A new list is built on each read; each pair gives the CSS name, then the
                // class-property name.
                return new List<(string, string)>
                {
                    ("padding-bottom", "padding_bottom")
                };
            }
        }
    }
}
