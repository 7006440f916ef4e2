/*
 * Gives the ControlInfo CaseSensitiveProperty a single shared subclass instance that adds no
 * overrides.
 */
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Errors;
using Jalnora.SELDAZO.Common.WebControls;
using GarmeLin.SELDAZO.Common.Helpers;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.SELDAZOCommon;
using GarmeLin.SELDAZO.Common.PropertiesDefinition;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class CaseSensitiveProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.CaseSensitiveProperty
    {
        private static CaseSensitiveProperty instance;

        /// <summary>
        /// The runtime calls this once, before any static member is read, so Instance is never seen
        /// unset.
        /// </summary>
        static CaseSensitiveProperty()
        {
            instance = new CaseSensitiveProperty();
        }

        public static CaseSensitiveProperty Instance { get { return instance; } }
    }
}
