/*
 * Sets the inherited static Instance to a RecordCountCaptionProperty object.
 */
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class RecordCountCaptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.RecordCountCaptionProperty
	{
        /// <summary>
        /// Writes the base member, because no Instance is declared here.
        /// </summary>
        static RecordCountCaptionProperty()
		{
            Instance = new RecordCountCaptionProperty();
        }
	}
}
