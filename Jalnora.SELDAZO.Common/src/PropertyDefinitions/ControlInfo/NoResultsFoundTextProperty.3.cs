/*
 * Declares an abstract string property that its static constructor names "NoResultsFoundText"
 * before first use.
 */
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NoResultsFoundTextProperty : Property<string>
	{
		static NoResultsFoundTextProperty()
		{
			NoResultsFoundTextProperty.PropertyName = "NoResultsFoundText";
		}
	}
}
