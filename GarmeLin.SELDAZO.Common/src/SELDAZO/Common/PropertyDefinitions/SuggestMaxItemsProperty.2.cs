/*
 * Holds one shared SuggestMaxItemsProperty derived from the ControlInfo property, with no
 * overrides.
 */
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Errors;
using Jalnora.SELDAZO.Common.WebControls;
using GarmeLin.SELDAZO.Common.Helpers;
using Jalnora.Common.Helpers;
using GarmeLin.SELDAZO.Common.PropertiesDefinition;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.SELDAZOCommon;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class SuggestMaxItemsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SuggestMaxItemsProperty
    {
        /// <summary>
        /// Written only by the static constructor, which the runtime runs once before first use, so
        /// Instance stays fixed afterward.
        /// </summary>
        private static SuggestMaxItemsProperty instance;

        static SuggestMaxItemsProperty()
        {
            instance = new SuggestMaxItemsProperty();
        }

        public static SuggestMaxItemsProperty Instance { get { return instance; } }
    }
}
