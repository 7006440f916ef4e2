/*
 * Provides one EnableClearSelectionActionProperty object, created by the static constructor and
 * exposed through a static Instance that hides the base member.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Designer.Properties;
using Jalnora.Architecture.Language.Service;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class EnableClearSelectionActionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EnableClearSelectionActionProperty
	{
        /// <summary>
        /// Code typed against the base class reads the base Instance, not this object.
        /// </summary>
        public static new EnableClearSelectionActionProperty Instance { get; }

        static EnableClearSelectionActionProperty()
		{
            Instance = new EnableClearSelectionActionProperty();
        }
	}
}
