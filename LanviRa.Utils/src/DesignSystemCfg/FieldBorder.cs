/*
 * Defines the two border values a configuration property accepts, "none" and "1px solid", as
 * constants and as a sequence that yields them in that order.
 */
using System.Collections.Generic;

namespace LanviRa.Utils.DesignSystemCfg
{
    public abstract class FieldBorder : CfgProperty
    {
        public const string BorderNone = "none";
        public const string Border1pxSolid = "1px solid";

        public IEnumerable<string> Values
        {
            get
            {
                yield return BorderNone;
                yield return Border1pxSolid;
            }
        }
    }
}
