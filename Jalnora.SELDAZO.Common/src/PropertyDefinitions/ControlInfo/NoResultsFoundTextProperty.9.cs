/*
 * Abstract string property whose static constructor assigns the name NoResultsFoundText before the
 * type is first used.
 */
using Artech.Common.Properties;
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
