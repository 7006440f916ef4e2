/*
 * Holds one shared EmptyItemTextProperty that derives from the ControlInfo property without
 * changing it.
 */
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Errors;
using GarmeLin.SELDAZO.Common.Helpers;
using Jalnora.Common.Helpers;
using GarmeLin.SELDAZO.Common.PropertiesDefinition;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.SELDAZOCommon;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class EmptyItemTextProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EmptyItemTextProperty
    {
        /// <summary>
        /// Private and written only by the static constructor, which keeps Instance pointing at one
        /// object.
        /// </summary>
        private static EmptyItemTextProperty instance;

        static EmptyItemTextProperty()
        {
            instance = new EmptyItemTextProperty();
        }

        public static EmptyItemTextProperty Instance { get { return instance; } }
    }
}
