/*
 * Declares an abstract string-valued property type whose static constructor sets PropertyName to
 * "DataProviderItemDescriptions". All other behavior comes from the LanviRa.Utils.Property base.
 */
using System;

using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Common;
using Artech.Architecture.Common.Events;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Collections;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DataProviderItemDescriptionsProperty : LanviRa.Utils.Property<String>
    {
        /// <summary>
        /// A static constructor runs at most once per application domain, before the first instance
        /// is created or before a static member declared on this class is used.
        /// </summary>
        static DataProviderItemDescriptionsProperty()
        {
            DataProviderItemDescriptionsProperty.PropertyName = "DataProviderItemDescriptions";
        }
    }
}
