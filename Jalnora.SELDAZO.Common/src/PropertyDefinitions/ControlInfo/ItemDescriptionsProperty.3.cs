/*
 * Abstract BasedOnReference property; its static constructor names it ItemDescriptions before the
 * class is first used.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ItemDescriptionsProperty : Property<BasedOnReference>
	{
		static ItemDescriptionsProperty()
		{
			PropertyName = "ItemDescriptions";
		}
	}
}
