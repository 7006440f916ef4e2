/*
 * Declares an abstract property whose value is an ObjectParametersType; it adds no members, so all
 * its behavior comes from Property<ObjectParametersType>.
 */
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.CustomTypeConverters;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Types;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class AddItemComponentParametersProperty : Property<ObjectParametersType>
	{
	}
}
