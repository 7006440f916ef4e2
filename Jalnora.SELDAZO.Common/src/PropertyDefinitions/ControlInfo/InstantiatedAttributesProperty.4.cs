/*
 * Abstract property carrying a ParseAttributesList value; the static constructor sets PropertyName
 * to "InstantiatedAttributes", and everything else is inherited from
 * Property<ParseAttributesList>.
 */
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Properties.Types;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class InstantiatedAttributesProperty : Property<ParseAttributesList>
    {
        static InstantiatedAttributesProperty() { PropertyName = "InstantiatedAttributes"; }
    }
}
