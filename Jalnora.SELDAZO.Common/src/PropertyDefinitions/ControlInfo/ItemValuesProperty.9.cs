/*
 * Abstract BasedOnReference property; its static constructor names it ItemValues before the class
 * is first used.
 */
using Artech.Architecture.Common.Objects;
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
