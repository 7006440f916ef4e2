/*
 * Abstract boolean property for sort descriptions; it declares no members.
 */
using Artech.Common.Framework.Design.Activity;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class SortDescriptionsProperty : Property<bool>
	{
	}
}
