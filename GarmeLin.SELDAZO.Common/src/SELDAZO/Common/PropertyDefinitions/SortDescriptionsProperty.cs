/*
 * Exposes a single SortDescriptionsProperty object through a get-only static Instance that hides
 * the base member.
 */
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class SortDescriptionsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SortDescriptionsProperty
	{
        public static new SortDescriptionsProperty Instance { get; }

        /// <summary>
        /// Runs once, so Instance never changes afterwards.
        /// </summary>
        static SortDescriptionsProperty()
		{
            Instance = new SortDescriptionsProperty();
        }
	}
}
