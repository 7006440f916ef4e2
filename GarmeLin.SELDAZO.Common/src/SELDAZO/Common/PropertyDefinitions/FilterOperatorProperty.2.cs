/*
 * Exposes one shared FilterOperatorProperty that derives from the ControlInfo property and adds
 * only the static Instance accessor, built once by the static constructor.
 */
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using GarmeLin.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.SELDAZOCommon;
using GarmeLin.SELDAZO.Common.PropertiesDefinition;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class FilterOperatorProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FilterOperatorProperty
    {
        private static FilterOperatorProperty instance;

        static FilterOperatorProperty()
        {
            instance = new FilterOperatorProperty();
        }

        public static FilterOperatorProperty Instance { get { return instance; } }
    }
}
