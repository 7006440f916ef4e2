/*
 * Declares an abstract string property whose static constructor sets its lookup name to
 * NoResultsFoundText.
 */
using Artech.Common.Properties;
using LanviRa.Resources;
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
