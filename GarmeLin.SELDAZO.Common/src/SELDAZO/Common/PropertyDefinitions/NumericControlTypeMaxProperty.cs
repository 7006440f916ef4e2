/*
 * Offers a single NumericControlTypeMaxProperty object via a get-only static Instance, hiding the
 * base type's Instance.
 */
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class NumericControlTypeMaxProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.NumericControlTypeMaxProperty
	{
        /// <summary>
        /// Assigned only by the static constructor below.
        /// </summary>
        public static new NumericControlTypeMaxProperty Instance { get; }

        static NumericControlTypeMaxProperty()
		{
            Instance = new NumericControlTypeMaxProperty();
        }
    }
}
