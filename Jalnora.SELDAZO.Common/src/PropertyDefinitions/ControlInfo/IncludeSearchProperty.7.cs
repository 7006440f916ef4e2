/*
 * Declares an abstract boolean property with the name "IncludeSearch".
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class IncludeSearchProperty : Property<bool>
	{
		public static readonly string PropertyName = "IncludeSearch";
	}
}
