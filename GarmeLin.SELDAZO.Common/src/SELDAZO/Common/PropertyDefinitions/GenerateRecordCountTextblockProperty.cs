/*
 * Swaps the inherited static Instance for an object of this derived type.
 */
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class GenerateRecordCountTextblockProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.GenerateRecordCountTextblockProperty
	{
        /// <summary>
        /// Writes the base member, since this class declares no Instance of its own.
        /// </summary>
        static GenerateRecordCountTextblockProperty()
		{
            Instance = new GenerateRecordCountTextblockProperty();
        }
	}
}
