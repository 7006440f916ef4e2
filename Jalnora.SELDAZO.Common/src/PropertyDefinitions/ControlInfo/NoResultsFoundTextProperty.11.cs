/*
 * Defines the string property named NoResultsFoundText, with no further behavior.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NoResultsFoundTextProperty : Property<string>
	{
		static NoResultsFoundTextProperty()
		{
			PropertyName = "NoResultsFoundText";
		}
	}
}
