/*
 * Assigns the inherited static Instance an object of this subtype when this type initializes.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class RecordCountCaptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.RecordCountCaptionProperty
	{
		static RecordCountCaptionProperty()
		{
			// Reading Instance through this type's name binds to the base member and does not
			// trigger this assignment.
			Instance = new RecordCountCaptionProperty();
		}
	}
}
