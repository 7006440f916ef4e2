/*
 * Keeps one shared InputTypeProperty that derives from the ControlInfo property and changes none
 * of its behavior.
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
using Jalnora.SELDAZO.SELDAZOCommon;
using Jalnora.Genexus.Common.Types;
using Jalnora.Packages.Patterns.Objects;
using CommonHelpers = Jalnora.Packages.Patterns.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class InputTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.InputTypeProperty
    {
        /// <summary>
        /// Assigned once by the static constructor below, so every read of Instance yields this
        /// same object.
        /// </summary>
        private static InputTypeProperty instance;

        static InputTypeProperty()
        {
            instance = new InputTypeProperty();
        }

        public static InputTypeProperty Instance { get { return instance; } }
    }
}
