/*
 * Defines an abstract property whose value is a ParseAttributesList, registered under the name
 * "InstantiatedAttributes". Reading and storing the list are left to
 * Property<ParseAttributesList>.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common;
using Artech.Common.Resources;
using Artech.Common.Properties.Property_Types;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using Artech.Common.Properties.Serializers;
using Artech.Architecture.Common.Properties;
using GarmeLin;
using GarmeLin.WorkWithDevices;
using Artech.Common;
using Artech.Genexus.Common.Filters;
using Artech.Architecture.UI.Framework.Selection;
using Artech.Architecture.Common.Categories;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class InstantiatedAttributesProperty : Property<ParseAttributesList>
    {
        /// <summary>
        /// Runs once before first use of the type, so every access made through this property
        /// targets the "InstantiatedAttributes" entry.
        /// </summary>
        static InstantiatedAttributesProperty()
        {
            PropertyName = "InstantiatedAttributes";
        }
    }
}
