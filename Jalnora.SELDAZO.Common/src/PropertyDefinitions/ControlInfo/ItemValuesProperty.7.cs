/*
 * Defines the property named ItemValues, holding a BasedOnReference, with nothing else.
 */
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ItemValuesProperty : Property<BasedOnReference>
	{
		static ItemValuesProperty()
		{
			PropertyName = "ItemValues";
		}
	}
}
