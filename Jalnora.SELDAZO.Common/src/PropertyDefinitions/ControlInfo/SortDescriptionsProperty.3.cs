/*
 * Declares an abstract bool-valued property with no members, so all its behavior comes from
 * Property<bool>.
 */
using Jalnora.Common.CustomTypes;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypeConverters;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class SortDescriptionsProperty : Property<bool>
	{
	}
}
