/*
 * Abstract property holding a parsed attribute list, named "InstantiatedAttributes" by its static
 * constructor.
 */
using Artech.Architecture.Common.Collections;
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class InstantiatedAttributesProperty : Property<ParseAttributesList>
    {
		static InstantiatedAttributesProperty()
		{
			PropertyName = "InstantiatedAttributes";
		}
	}
}
