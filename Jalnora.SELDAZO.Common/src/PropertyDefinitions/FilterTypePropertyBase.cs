/*
 * Declares a base property holding a FilterType value, with no added behavior.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public class FilterTypePropertyBase : Property<FilterType>
	{
	}
}
