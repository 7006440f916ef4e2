/*
 * Provides one shared SuggestProperty, a subclass of the ControlInfo property that adds nothing
 * but this singleton.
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
    public class SuggestProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SuggestProperty
    {
        private static SuggestProperty instance;

        /// <summary>
        /// Runs once before any static member is read, so Instance always returns the object
        /// created here.
        /// </summary>
        static SuggestProperty()
        {
            instance = new SuggestProperty();
        }

        public static SuggestProperty Instance { get { return instance; } }
    }
}
