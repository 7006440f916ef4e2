/*
 * Exposes a single ConditionsProperty object through a get-only static Instance that hides the
 * inherited one.
 */
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class ConditionsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ConditionsProperty
	{
		public static new ConditionsProperty Instance { get; }

        /// <summary>
        /// Runs once, before Instance is first read.
        /// </summary>
        static ConditionsProperty()
		{
            Instance = new ConditionsProperty();
        }
	}

}
