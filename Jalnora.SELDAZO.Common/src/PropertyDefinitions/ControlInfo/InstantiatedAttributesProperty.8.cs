/*
 * Abstract property named InstantiatedAttributes whose value is a ParseAttributesList; the name is
 * assigned once, in its static constructor.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;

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
