/*
 * Keeps one NumericControlTypeStepProperty object in a static Instance that hides the base member
 * of that name.
 */
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class NumericControlTypeStepProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.NumericControlTypeStepProperty
	{
        /// <summary>
        /// Reads through the base type still return the base type's value.
        /// </summary>
        public static new NumericControlTypeStepProperty Instance { get; }

        static NumericControlTypeStepProperty()
		{
            Instance = new NumericControlTypeStepProperty();
        }
	}
}
