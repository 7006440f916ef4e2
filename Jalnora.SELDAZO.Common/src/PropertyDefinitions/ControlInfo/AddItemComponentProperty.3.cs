/*
 * Declares an abstract property type that derives from KBObjectReferenceProperty and inherits all
 * its behavior unchanged.
 */
using Jalnora.Common.Framework;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class AddItemComponentProperty : KBObjectReferenceProperty
	{
	}
}
