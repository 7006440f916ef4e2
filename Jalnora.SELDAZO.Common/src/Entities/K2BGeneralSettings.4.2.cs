/*
 * Declares a single-instance, entity-based KB object type, registered through a descriptor and a
 * fixed GUID, with a nested class that derives from SingleInstanceObject of that type. It also
 * defines a property type holding an OverflowMenuPositionEnum value.
 */
using System;
using System.Runtime.InteropServices;
using LanviRa.Utils;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Udm.Framework.Projecting;
using Artech.Udm.Framework.PropertyGrid;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.Entities
{
    [KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", ObjectTypeFlags.SingleInstance |
                                                                        ObjectTypeFlags.EntityBased |
                                                                        ObjectTypeFlags.CreateDefault |
                                                                        ObjectTypeFlags.Private)]
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    public partial class K2BGeneralSettings : KBObject
    {
        /// <summary>
        /// Nested so that the single-instance base class is bound to this object type.
        /// </summary>
        private class settings : SingleInstanceObject<K2BGeneralSettings>{ }
    }

    public class OverflowMenuPositionProperty : Property<OverflowMenuPositionEnum>
    {
        /// <summary>
        /// The static constructor sets the property's name before creating the shared instance.
        /// </summary>
        static OverflowMenuPositionProperty()
        {
            PropertyName = "OverflowMenuPosition";
            Instance = new OverflowMenuPositionProperty();
        }
    }


}
