/*
 * Declares an abstract string-valued property with no members; its behavior comes from
 * Property<string>.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class AddItemComponentTitleProperty : Property<string>
	{
	}
}
