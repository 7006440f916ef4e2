/*
 * Declares an abstract property holding a ParseAttributesList, whose static constructor sets its
 * name to "InstantiatedAttributes" once, before first use.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypeConverters;
using Jalnora.Genexus.Common.CustomTypes;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class InstantiatedAttributesProperty : Property<ParseAttributesList>
	{
		static InstantiatedAttributesProperty()
		{
			InstantiatedAttributesProperty.PropertyName = "InstantiatedAttributes";
		}
	}
}
