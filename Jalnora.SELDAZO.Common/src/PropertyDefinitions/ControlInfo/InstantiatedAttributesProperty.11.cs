/*
 * Declares an abstract ParseAttributesList property whose static constructor sets PropertyName to
 * "InstantiatedAttributes".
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
