/*
 * Supplies a single shared EmptyItemProperty derived from the ControlInfo property, with all rules
 * inherited unchanged.
 */
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Errors;
using Jalnora.SELDAZO.Common.WebControls;
using GarmeLin.SELDAZO.Common.Helpers;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Parts.Attributes;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.PropertiesDefinition;
using Jalnora.SELDAZO.SELDAZOCommon;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class EmptyItemProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EmptyItemProperty
    {
        private static EmptyItemProperty instance;

        /// <summary>
        /// Builds the object eagerly on the type's first use; Instance never creates another one.
        /// </summary>
        static EmptyItemProperty()
        {
            instance = new EmptyItemProperty();
        }

        public static EmptyItemProperty Instance { get { return instance; } }
    }
}
