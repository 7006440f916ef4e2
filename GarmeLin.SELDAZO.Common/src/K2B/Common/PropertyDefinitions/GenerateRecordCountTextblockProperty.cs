/*
 * Assigns the inherited static Instance an object of this subtype when this type initializes, and
 * adds nothing else.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class GenerateRecordCountTextblockProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.GenerateRecordCountTextblockProperty
	{
		static GenerateRecordCountTextblockProperty()
		{
			// Reading Instance through this type's name binds to the base member, and doing so
			// does not by itself run this assignment.
			Instance = new GenerateRecordCountTextblockProperty();
		}
	}
}
