/*
 * Defines the property named InstantiatedAttributes, whose value is a ParseAttributesList, with no
 * other behavior.
 */
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;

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
