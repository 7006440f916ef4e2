/*
 * Declares an abstract ParseAttributesList property whose static constructor sets its property
 * name to InstantiatedAttributes.
 */
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class InstantiatedAttributesProperty : LanviRa.Utils.Property<ParseAttributesList>
    {
		static InstantiatedAttributesProperty()
		{
			PropertyName = "InstantiatedAttributes";
		}
	}
}
