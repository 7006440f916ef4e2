/*
 * Supplies one shared ClearSelectionActionCaptionProperty object, built once by the static
 * constructor and read through Instance.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Designer.Properties;
using Jalnora.Architecture.Language.Service;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class ClearSelectionActionCaptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ClearSelectionActionCaptionProperty
	{
        /// <summary>
        /// Hides the base Instance, so code that reads it through the base type gets the base
        /// type's value, not this object.
        /// </summary>
        public static new ClearSelectionActionCaptionProperty Instance { get; }

        static ClearSelectionActionCaptionProperty()
		{
            Instance = new ClearSelectionActionCaptionProperty();
        }
	}
}
