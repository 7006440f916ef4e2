/*
 * Holds one ControlInfoValuesProperty object in a static Instance, set once by the static
 * constructor and hiding the inherited Instance.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Designer.Properties;
using Jalnora.Architecture.Language.Service;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class ControlInfoValuesProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlInfoValuesProperty
	{
        /// <summary>
        /// Get-only, so only the static constructor can assign it.
        /// </summary>
        public static new ControlInfoValuesProperty Instance { get; }

        static ControlInfoValuesProperty()
		{
            Instance = new ControlInfoValuesProperty();
        }
	}
}
