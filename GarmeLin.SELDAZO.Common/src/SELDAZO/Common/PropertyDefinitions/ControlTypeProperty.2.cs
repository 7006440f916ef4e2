/*
 * Keeps one shared ControlTypeProperty that derives from the ControlInfo property and overrides
 * nothing.
 */
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Errors;
using Jalnora.SELDAZO.Common.WebControls;
using GarmeLin.SELDAZO.Common.Helpers;
using Jalnora.Common.Helpers;
using GarmeLin.SELDAZO.Common.PropertiesDefinition;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.SELDAZOCommon;
using Jalnora.Common.Collections.Generic;
using CommonHelpers = Jalnora.Packages.Patterns.Helpers;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class ControlTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty
    {
        private static ControlTypeProperty instance;

        /// <summary>
        /// Runs once per application domain before first use, so every caller of Instance gets the
        /// same object and no second one is ever built here.
        /// </summary>
        static ControlTypeProperty()
        {
            instance = new ControlTypeProperty();
        }

        public static ControlTypeProperty Instance { get { return instance; } }
    }
}
