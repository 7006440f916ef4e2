/*
 * Abstract string property for no-results-found text, named "NoResultsFoundText" by its static
 * constructor.
 */
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework.Design.Resources;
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
