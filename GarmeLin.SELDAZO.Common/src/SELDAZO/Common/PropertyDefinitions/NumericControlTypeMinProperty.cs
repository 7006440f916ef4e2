/*
 * Offers a single NumericControlTypeMinProperty object via a static Instance that hides the
 * inherited one.
 */
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class NumericControlTypeMinProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.NumericControlTypeMinProperty
	{
        public static new NumericControlTypeMinProperty Instance { get; }

        /// <summary>
        /// Runs once before Instance is first read.
        /// </summary>
        static NumericControlTypeMinProperty()
		{
            Instance = new NumericControlTypeMinProperty();
        }
	}
}
