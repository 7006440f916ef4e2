/*
 * Abstract boolean property for including a search, named "IncludeSearch" by its static
 * constructor.
 */
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework.Design.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class IncludeSearchProperty : Property<bool>
    {
		static IncludeSearchProperty()
		{
			PropertyName = "IncludeSearch";
		}
	}
}
